/*
 * Sets the fan's body and front sprites on wake, then turns the blades every frame; Fast and Slow
 * swap the blade sprite and the step size.
 */
using UnityEngine;

public class Fan : MonoBehaviour
{
  public SpriteRenderer blades;
  public SpriteRenderer front;
  public int speed;

  void Awake()
  {
    GetComponent<SpriteRenderer>().sprite = LoadSprites.Load(LoadSprites.WORLD, "fan_0");
    front.GetComponent<SpriteRenderer>().sprite = LoadSprites.Load(LoadSprites.WORLD, "fan_2");
  }

  void Update()
  {
    // The step is degrees per frame, not per second.
    blades.transform.Rotate(Vector3.forward, speed);
  }

  public void Fast()
  {
    blades.GetComponent<SpriteRenderer>().sprite = LoadSprites.Load(LoadSprites.WORLD, "fan_3");
    speed = 40;
  }

  public void Slow()
  {
    blades.GetComponent<SpriteRenderer>().sprite = LoadSprites.Load(LoadSprites.WORLD, "fan_1");
    speed = 20;
  }
}
