/*
 * Holds inspector-assigned lists of branching, buffer and running segment objects plus a district
 * number, which defaults to -1.
 */
using UnityEngine;
using System.Collections.Generic;

public class DistrictDirectory : MonoBehaviour
{

    public List<GameObject> BranchingSegments = null;
    public List<GameObject> BufferSegments = null;
    public List<GameObject> RunningSegments = null;

    public int districtNumber = -1;
	
    
    void Awake()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }

}
