/*
 * While Power is true, moves the object back and forth between two points given as offsets from
 * its starting position, at speed units per second.
 */
using UnityEngine;

public class MovingPlatform : PowerScript
{
    [SerializeField]
    private float speed = 1f;
    [SerializeField]
    private Vector2 pathPoint1, pathPoint2;
    
    private Vector2 initialPosition, currentTarget;

    void Start()
    {
        initialPosition = new Vector2(transform.position.x,transform.position.y);
        currentTarget = pathPoint1;
    }

    // Update is called once per frame
    void Update()
    {
        if(Power)
            Move();
    }

    private void Move()
    {
        Vector2 pathVector = currentTarget - new Vector2(transform.position.x,transform.position.y)+initialPosition;
        Vector2 movement = pathVector.normalized*Time.deltaTime *speed;
        // If this frame's step would reach or pass the target, moves exactly onto it and switches
        // to the other point.
        if (Time.deltaTime * speed >= pathVector.magnitude)
        {
            movement = pathVector;
            currentTarget = currentTarget == pathPoint1 ? pathPoint2 : pathPoint1;
        }
        transform.Translate(movement);
    }
}
