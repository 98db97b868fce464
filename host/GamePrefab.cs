/*
 * Host: does the engine's part. Builds the asset prefabs an editor project would hold: the pool
 * table that MultiplayerManager.Game instantiates (table, six cushions
 * with gaps at the pockets, six pocket triggers that are also the AI's targets, a racked set of
 * 16 balls, the cue, the ghost ball, two cameras, FOGGame), the glow and the chat message button.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GamePrefab
{
	public const float R = 0.5f, W = 20f, H = 10f;   // ball radius, half length, half width
	public const float Gap = 1.5f, MidGap = 1.2f;      // cushion ends left open at corners and middles

	static readonly Color[] colours = {
		Color.white, new Color(1, 0.8f, 0), Color.blue, Color.red, new Color(0.5f, 0, 0.5f),
		new Color(1, 0.5f, 0), new Color(0, 0.5f, 0), new Color(0.5f, 0, 0), Color.black };

	public static GameObject Glow()
	{
		return Engine.BuildPrefab(() => {
			GameObject g = Build.Obj("Glow");
			Material m = Build.Mat("Glow", new Color(1, 1, 1, 0.2f));
			g.AddComponent<MeshRenderer>().material = m;
			g.transform.localScale = Vector3.one * 1.4f;
			g.AddComponent<PingPongColour>().mat = m;
			return g;
		});
	}

	public static GameObject Message()
	{
		return Engine.BuildPrefab(() => {
			Button b = Build.Btn("Message", null, string.Empty, null, 0, 0, 200, 40);
			b.onClick.AddListener(b.gameObject.AddComponent<MessageButton>().OnClick);
			return b.gameObject;
		});
	}

	public static GameObject Table(GameObject glow)
	{
		return Engine.BuildPrefab(() => {
			GameObject root = Build.Obj("Game");
			Transform t = root.transform;

			GameObject table = Build.Obj("Table", t, new Vector3(0, -0.05f, 0));
			// The cloth reaches a little under the cushions, so a ball pressed into one (the physics
			// lets contacts sink a few thousandths) still counts as on the table.
			table.transform.localScale = new Vector3(2 * W + 0.2f, 0.1f, 2 * H + 0.2f);
			table.layer = LayerMask.NameToLayer("Graund");
			MeshRenderer cloth = table.AddComponent<MeshRenderer>();
			cloth.material = Build.Mat("Green Cloth", new Color(0, 0.45f, 0.15f));
			table.AddComponent<KeepBallOnTable>();

			// Two cushions along each long side (split by the middle pocket), one on each short side.
			float half = (W - Gap - MidGap) / 2, mid = (W - Gap + MidGap) / 2;
			Cushion(t, 1, new Vector3(-mid, 0, H + R), new Vector3(2 * half, 2, 1));
			Cushion(t, 2, new Vector3(mid, 0, H + R), new Vector3(2 * half, 2, 1));
			Cushion(t, 3, new Vector3(-mid, 0, -H - R), new Vector3(2 * half, 2, 1));
			Cushion(t, 4, new Vector3(mid, 0, -H - R), new Vector3(2 * half, 2, 1));
			Cushion(t, 5, new Vector3(-W - R, 0, 0), new Vector3(1, 2, 2 * (H - Gap)));
			Cushion(t, 6, new Vector3(W + R, 0, 0), new Vector3(1, 2, 2 * (H - Gap)));

			// The pockets stay on the table when TargetsAI removes itself outside AI matches, so they
			// sit beside it; TargetsAI only lists them.
			Vector3[] pockets = { new Vector3(-W, 0, H), new Vector3(0, 0, H), new Vector3(W, 0, H),
				new Vector3(-W, 0, -H), new Vector3(0, 0, -H), new Vector3(W, 0, -H) };
			TargetsAI ai = Build.Obj("TargetsAI", t).AddComponent<TargetsAI>();
			ai.targets = new Target[6];
			for (int i = 0; i < 6; i++)
			{
				GameObject p = Build.Obj("Pocket " + (i + 1), t, pockets[i]);
				p.layer = LayerMask.NameToLayer("Graund");   // the balls' layers only meet Graund, Wall and balls
				SphereCollider c = p.AddComponent<SphereCollider>();
				c.isTrigger = true;
				c.radius = 1f;
				ai.targets[i] = p.AddComponent<Target>();
				ai.targets[i].targetCollider = c;
			}

			// Cue ball on the head spot, the others racked in a triangle from the foot spot, 8 in the middle.
			int[] order = { 1, 9, 2, 10, 8, 3, 11, 4, 12, 5, 13, 6, 14, 7, 15 };
			Ball(t, 0, new Vector3(-W / 2, R, 0));
			float d = 2 * R * 1.01f;
			for (int row = 0, k = 0; row < 5; row++)
				for (int j = 0; j <= row; j++, k++)
					Ball(t, order[k], new Vector3(W / 2 + row * d * 0.866f, R, (j - row / 2f) * d));

			GameObject cue = Build.Obj("Cue", t, new Vector3(-W / 2, R, 0));
			cue.AddComponent<CueController>();
			Build.Obj("Cue Tip", cue.transform, new Vector3(0, 0, -R - 0.1f));
			GameObject ghost = Build.Obj("Collision Sphere", t, new Vector3(-W / 2, R, 0));
			ghost.AddComponent<MeshRenderer>().material = Build.Mat("Ghost", new Color(1, 1, 1, 0.3f));

			GameObject top = Build.Obj("Main Camera", t, new Vector3(0, 40, 0));
			top.transform.rotation = Quaternion.Euler(90, 0, 0);
			Camera cam = top.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 14;
			CameraAspect aspect = top.AddComponent<CameraAspect>();
			aspect._16x9SizeAndZ = new Vector2(0, 13);
			aspect._3x2SizeAndZ = new Vector2(0, 15);
			aspect._4x3SizeAndZ = new Vector2(0, 17);
			aspect.WebVersionSizeAndZ = new Vector2(0, 14);

			GameObject persp = Build.Obj("3D Camera", t, new Vector3(0, 26, -30));
			persp.transform.rotation = Quaternion.Euler(42, 0, 0);
			Camera cam3 = persp.AddComponent<Camera>();
			cam3.orthographic = false;
			cam3.fieldOfView = 50;
			persp.SetActive(false);

			GameObject roam = Build.Obj("Roaming Audio", t, new Vector3(0, 2, 5));
			AudioSource src = roam.AddComponent<AudioSource>();
			src.playOnAwake = false;
			roam.AddComponent<RoamingAudio>().radius = 5f;

			FOGGame game = root.AddComponent<FOGGame>();
			game.Glow = glow;
			game.skinnableComponents = new MeshRenderer[] { cloth };
			game.tableSkins = new Material[] { Build.Mat("Green Cloth", new Color(0, 0.45f, 0.15f)),
				Build.Mat("Blue Cloth", new Color(0.1f, 0.2f, 0.6f)), Build.Mat("Red Cloth", new Color(0.6f, 0.1f, 0.1f)) };
			game.roamingAudio = src;
			game.roamingSounds = new AudioClip[] { Build.Clip("Crowd Murmur"), Build.Clip("Chalk") };
			return root;
		});
	}

	static void Cushion(Transform parent, int n, Vector3 pos, Vector3 size)
	{
		GameObject c = Build.Obj("Cushion " + n, parent, pos);
		c.layer = LayerMask.NameToLayer("Wall");
		c.AddComponent<BoxCollider>().size = size;
	}

	static void Ball(Transform parent, int id, Vector3 pos)
	{
		GameObject b = Build.Obj("Ball " + id, parent, pos);
		b.layer = LayerMask.NameToLayer(id == 0 ? "MainBall" : "Ball");
		b.AddComponent<MeshRenderer>().material = Build.Mat("Ball " + id, colours[id == 0 ? 0 : (id - 1) % 8 + 1]);
		b.AddComponent<SphereCollider>().radius = R;
		Rigidbody rb = b.AddComponent<Rigidbody>();
		rb.drag = 1f;
		rb.angularDrag = 1f;
		b.AddComponent<BallController>().id = id;
	}
}
