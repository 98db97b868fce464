// Stands in for the game engine (UnityEngine 5.x API): the frame loop's hooks into physics.
// The physics half (Physics*.cs) may implement StepPhysics and ResetPhysics, and holds the settings.
namespace UnityEngine;

public static partial class Physics
{
	static partial void StepPhysics(float dt);
	static partial void ResetPhysics();
	internal static void Step(float dt) { StepPhysics(dt); }   // each fixed step, after FixedUpdate
	internal static void Reset() { ResetPhysics(); }           // from Engine.Reset
}
