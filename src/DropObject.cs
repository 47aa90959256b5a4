/*
 * Plain data holder for a dropped item's graphic, velocities and timing.
 */
using UnityEngine;

public class DropObject {
  public float yVelocity;
  public float xVelocity;
  public float startTime;
  public float delayTime = 2.0f;
  public GameObject graphic;
}
