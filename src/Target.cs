/*
 * Component exposing a single collider reference for a target object.
 */
using UnityEngine;

public class Target : MonoBehaviour {

	public Collider targetCollider;
}
