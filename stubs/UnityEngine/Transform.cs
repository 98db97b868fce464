// Stands in for the game engine (UnityEngine 5.x API): Transform and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
	internal Vector3 lp, ls = Vector3.one;
	internal Quaternion lr = Quaternion.identity;
	internal Transform par;
	internal readonly List<Transform> kids = new List<Transform>();

	public Vector3 localPosition { get => lp; set => lp = value; }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 position
	{
		get => par == null ? lp : par.TransformPoint(lp);
		set => lp = par == null ? value : par.InverseTransformPoint(value);
	}
	public Quaternion rotation
	{
		get => par == null ? lr : par.rotation * lr;
		set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
	}
	/// <summary>
	/// Multiplies the local scales down the chain and ignores rotation; Unity derives lossyScale
	/// from the world matrix, so under rotated, unevenly scaled parents the two can differ.
	/// </summary>
	public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);

	public Vector3 TransformPoint(Vector3 p)
	{
		Vector3 v = lp + lr * Vector3.Scale(ls, p);
		return par == null ? v : par.TransformPoint(v);
	}
	public Vector3 InverseTransformPoint(Vector3 p)
	{
		Vector3 v = Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - lp);
		return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
	}
	static float Div(float a, float b) => b == 0f ? 0f : a / b;

	public Transform parent { get => par; set => SetParent(value, true); }
	public void SetParent(Transform p) { SetParent(p, true); }
	public void SetParent(Transform p, bool worldPositionStays)
	{
		if (p == par) return;
		Vector3 wp = position, wsc = lossyScale;
		Quaternion wr = rotation;
		bool was = go.activeInHierarchy;
		if (par != null) par.kids.Remove(this);
		par = p;
		if (p != null) p.kids.Add(this);
		if (worldPositionStays)
		{
			position = wp; rotation = wr;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
		}
		if (was != go.activeInHierarchy) Engine.ActiveChanged(go, !was);
	}
	public Transform root { get { Transform t = this; while (t.par != null) t = t.par; return t; } }
	public int childCount => kids.Count;
	public Transform GetChild(int index) => kids[index];
	public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
}

// Anchors count as the parent's centre: anchoredPosition is the local position's x and y.
public sealed class RectTransform : Transform
{
	public enum Axis { Horizontal, Vertical }
	public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
	public Vector2 pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100f, 100f);
	public Vector2 anchoredPosition { get => lp; set => lp = new Vector3(value.x, value.y, lp.z); }
	public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	public void SetSizeWithCurrentAnchors(Axis axis, float size)
	{
		if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
	}
}
