// Stand-in for the game's object prefabs, which the engine's editor made: one per Shapes value that
// LevelEditorUI and Gameplay create (objPrefabs) and the text prefab (textPrefab). Both scenes share them.
using System;
using UnityEngine;

public static class Prefabs {
	/// <summary>Indexed by Shapes (14, 17 and 20 null). Child 0 "Shape": the sprite with the collider
	/// that CreateGObject and SetInteractive use (none on a rectangle, circle or triangle) and a hazard's
	/// script; child 1 "Outline": sprite, TouchObject and, on a rectangle, circle or triangle, its collider.</summary>
	public static GameObject[] Objects() {
		GameObject[] all = new GameObject[24];
		foreach (Shapes s in Enum.GetValues(typeof(Shapes)))
			if (s != Shapes.Text) all[(int)s] = Object(s);
		return all;
	}

	static GameObject Object(Shapes type) {
		bool plain = type <= Shapes.Triangle;
		int w = plain ? 1 : 4, h = w;
		GameObject root = Make.Obj(type.ToString());
		GameObject shape = Make.Obj("Shape", root, typeof(SpriteRenderer));
		GameObject outline = Make.Obj("Outline", root, typeof(SpriteRenderer));
		shape.transform.localScale = new Vector3(w, h, 1);
		outline.transform.localScale = new Vector3(w + 1, h + 1, 2);
		(plain ? outline : shape).AddComponent(type == Shapes.Circle || type == Shapes.SoccerBall ? typeof(CircleCollider2D)
			: type == Shapes.Triangle ? typeof(PolygonCollider2D) : typeof(BoxCollider2D));
		TouchObject t = outline.AddComponent<TouchObject>();
		t.objectType = (int)type;
		t.myWidth = w;
		t.myHeight = h;
		t.usesColor = t.usesOpacity = plain;
		switch (type) {
		case Shapes.ArrowGun: case Shapes.HarpoonGun: Make.Fill(shape.AddComponent<ArrowGun>()); break;
		case Shapes.Landmine: Make.Fill(shape.AddComponent<Landmine>()); break;
		case Shapes.Spikes: shape.tag = "Deadly"; break;
		case Shapes.WreckingBall: Make.Fill(shape.AddComponent<WreckingBall>()); break;
		case Shapes.Boost: Make.Fill(shape.AddComponent<Boost>()); break;
		case Shapes.Fan: Make.Fill(shape.AddComponent<Fan>()); break;
		case Shapes.BoostPlatform: Make.Fill(shape.AddComponent<BoostPlatform>()); break;
		case Shapes.Glass: Make.Fill(shape.AddComponent<Glass>()); break;
		case Shapes.FinishingPad: Make.Fill(shape.AddComponent<FinishPad>()); break;
		}
		GameScene.Hazard(shape);
		return Engine.MakePrefab(root);
	}

	/// <summary>The text prefab: TextMesh and TouchObject with isText set, no collider (the callers add it).</summary>
	public static GameObject Text() {
		GameObject go = Make.Obj("Text", null, typeof(TextMesh));
		go.GetComponent<TextMesh>().text = "Text";
		TouchObject t = go.AddComponent<TouchObject>();
		t.isText = true;
		t.objectType = (int)Shapes.Text;
		return Engine.MakePrefab(go);
	}
}
