// Plays the engine's part in one short run: installs the log handler, builds a small scene, drives
// the palm frame by frame and grabs a cup, then lets go and grabs a door.
using System;
using System.Collections.Generic;
using Autohand;
using Legent;
using UnityEngine;

// MyLogHandler passes warnings and errors on to the handler it replaced, here the stub's console
// writer, and drops plain logs, as LogTests checks.
Debug.unityLogger.logHandler = new MyLogHandler();
Debug.Log("This plain message is muted.");
Debug.LogWarning("Warnings still reach the console.");

const int handLayer = 8;
var hand = new GameObject("Hand").AddComponent<Hand>();
hand.transform.position = new Vector3(0, 1, 0);
// Only bit 8 is set (256); with the palm on layer 8, grab rays skip the hand's own colliders, as
// the Finger box in GrabTests shows.
hand.handLayers = 1 << handLayer;
var palm = Box("Palm", new Vector3(0, 1, 0), new Vector3(0.1f, 0.1f, 0.1f), hand.transform);
palm.gameObject.layer = handLayer;
hand.palmTransform = palm.transform;

var cup = Box("Cup", new Vector3(0.4f, 1.2f, 0.6f), new Vector3(0.1f, 0.1f, 0.1f), null).gameObject.AddComponent<Grabbable>();
var meshCenter = new GameObject("MeshCenter").transform;
meshCenter.parent = cup.transform;
meshCenter.position = cup.transform.position;
// The card lies between the palm's stopping point at z = 0.45 and the cup but belongs to no
// Grabbable, so, like the Wall in GrabTests, it does not stop the ray.
Box("Card", new Vector3(0.4f, 1.2f, 0.5f), new Vector3(0.1f, 0.1f, 0.02f), null);

var door = Box("Door", new Vector3(-0.5f, 1, 1), new Vector3(0.8f, 2, 0.05f), null).gameObject.AddComponent<Grabbable>();
door.isDoorOrDrawer = true;
var open = door.gameObject.AddComponent<Open>();
open.handles.Add(Box("Near handle", new Vector3(-0.2f, 1, 0.95f), new Vector3(0.02f, 0.1f, 0.02f), door.transform).transform);
open.handles.Add(Box("Far handle", new Vector3(-0.8f, 1, 0.95f), new Vector3(0.02f, 0.1f, 0.02f), door.transform).transform);

var motion = new SimpleHandMotion();
// Init moves the middle point; for a rising arc from the body, MotionTests expects it above the
// start and 0.2 over the end, here (0, 1.4, 0).
motion.Init(Point(palm.transform.position), Point(Vector3.zero), Point(new Vector3(0.4f, 1.2f, 0.45f)), palm.transform, true);
Report("cup", Drive(motion), cup);

// Grab leaves a hand that already holds something unchanged, so the cup must be let go first.
hand.holdingObj = null;
var path = new List<Vector3> { palm.transform.position, new Vector3(0.1f, 1.1f, 0.7f), new Vector3(-0.2f, 1, 0.8f) };
motion.InitPath(path, Point(palm.transform.position), Point(path[2]), palm.transform);
Report("door", Drive(motion), door);

// The engine's frame loop at 60 frames a second, until the motion has finished.
int Drive(SimpleHandMotion motion)
{
    Time.deltaTime = 1f / 60;
    int frames = 0;
    // Unlike the tests' Run, there is no frame cap here, so the loop ends only when Finished
    // reports true.
    for (; !motion.Finished(); frames++)
        motion.UpdateTarget();
    return frames;
}

void Report(string what, int frames, Grabbable target)
{
    hand.selectedGrabbable = target;
    // A null hit makes Grab cast its own ray from the palm toward the selected target.
    AutoHandGrab.Grab(hand, null);
    Console.WriteLine($"{what}: {frames} frames, palm at {palm.transform.position}, holding {hand.holdingObj?.gameObject.name ?? "nothing"}, "
                      + $"hit at {hand.grabHit.point} on {hand.grabHit.collider.gameObject.name}");
}

static Transform Point(Vector3 position)
{
    var point = new GameObject("Point").transform;
    point.position = position;
    return point;
}

static Collider Box(string name, Vector3 position, Vector3 size, Transform parent)
{
    var box = new GameObject(name).AddComponent<BoxCollider>();
    box.transform.position = position;
    box.transform.localScale = size;
    box.transform.parent = parent;
    return box;
}
