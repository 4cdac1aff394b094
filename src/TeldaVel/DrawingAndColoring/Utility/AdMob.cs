/*
 * An empty Unity component that can be added at most once per GameObject.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace TeldaVel.DrawingAndColoring.Utility
{
	[DisallowMultipleComponent]
	public class AdMob : MonoBehaviour { }
}
