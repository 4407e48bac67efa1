using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton script, which should be attached to empty gameobject representing bicycle trailer. This script holds reference of attach positions to which player's bicycle should be attached on specific checkpoint. 
/// </summary>
public class BicycleTrailer : MonoBehaviour
{
    /// <summary>
    /// Singleton instance
    /// </summary>
    private static BicycleTrailer instance;

    /// <summary>
    /// Index of current attach transforom index from 'attachingPoints' property
    /// </summary>
    [HideInInspector]
    public int avalableSpaceIndex;

    /// <summary>
    /// Trasform list with bicycle attach points
    /// </summary>
    public List<Transform> attachingPoints;

    /// <summary>
    /// Singleton reference of current BicycleTrailer instance
    /// </summary>
    /// <value>The instance of BicycleTrailer</value>
    public static BicycleTrailer Instance
    {
        get
        {
            return instance;
        }
        private set
        {
            instance = value;
        }
    }

    /// <summary>
    /// Awake this instance
    /// </summary>
    private void Awake()
    {
        // The last trailer to Awake becomes the instance.
        instance = this;
        if (attachingPoints.Count <= 0)
        {
            // -1 marks a trailer with no attach points, so attaching does nothing.
            avalableSpaceIndex = -1;
        }
        else
        {
            avalableSpaceIndex = 0;
        }
    }

    /// <summary>
    /// Attaches the bicycle to the trailer, specifing new parent, setting parent in global hierarchy, reset all local transformations
    /// </summary>
    /// <param name="bike">Transform of bycicle to attach</param>
    public void AttachBicycle(Transform bike)
    {
        // Points fill in list order. When all are used, further bikes are left where they are.
        if (avalableSpaceIndex >= 0 && avalableSpaceIndex < attachingPoints.Count)
        {
            //Setting parent for bicycle and reseting it's local position
            bike.SetParent(attachingPoints[avalableSpaceIndex]);
            bike.localPosition = Vector3.zero;
            bike.localRotation = Quaternion.identity;
            // A local scale of one makes the bike take on the attach point's scale.
            bike.localScale = Vector3.one;
            avalableSpaceIndex++;
        }
    }

    /// <summary>
    /// Detachs the bicycle from the trailer, setting its new parent and freeing one attach point
    /// </summary>
    /// <param name="bike">Transform of bicycle to detach</param>
    /// <param name="newParent">New transform which will be bicycle's parent</param>
    public void DetachBicycle(Transform bike, Transform newParent)
    {
        bike.SetParent(newParent);
        // Detaching only lowers the index. It does not reset the bike's transform, which the
        // caller must do.
        avalableSpaceIndex--;
    }
}
