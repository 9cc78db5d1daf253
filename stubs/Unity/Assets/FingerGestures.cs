// Stand-in for the FingerGestures asset (SwipeGesture, SwipeRecognizer, DistanceUnit): only the members the client scripts call.
using UnityEngine;

/// <summary>A recognised swipe, sent to receivers as the OnSwipe message.</summary>
public class SwipeGesture
{
    public Vector2 Move;
}

/// <summary>Recognises swipes; its thresholds are plain settings here.</summary>
public class SwipeRecognizer : MonoBehaviour
{
    public DistanceUnit DistanceUnit = DistanceUnit.Centimeters;
    public float MinDistance = 1;
    public float MinVelocity = 2;
}

public enum DistanceUnit { Pixels, Inches, Centimeters }
