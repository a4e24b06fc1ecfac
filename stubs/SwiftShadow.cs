// Stand-in for the SwiftShadow plug-in: the component type TruckController looks up.
using UnityEngine;

public class SwiftShadow : MonoBehaviour { }
