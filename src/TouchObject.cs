/*
 * Wraps one placed level object, both in the editor and in play, and applies size, rotation,
 * colour, opacity and physics flags to its sprites and colliders. A non-text shape lives under a
 * parent whose first child is the fill sprite and whose second child is the outline. StartUp finds
 * these children and must run before the setters. The uses and doesUseSleeping flags switch
 * setters off for each object. A sleeping object wakes through Coll and the Sleep coroutine when a
 * Player-layer object hits it. isTouched tests whether this frame's tap or click landed on the
 * object.
 */
using UnityEngine;
using System.Collections;

public class TouchObject : MonoBehaviour {
// VARS ==========================================
	public int objectType;
	private SpriteRenderer spriteRenderer;
	public LevelEditorUI ui;
	public string uniqueId;
	public Color myColor;
	public Color myOutlineColor;
	public float myOpacity;
	/// <summary>
	/// The parent that holds the fill and outline children. It stays unset for text, which is moved
	/// and scaled directly.
	/// </summary>
	public GameObject myParent;
	public bool amIInteractive;
	public bool amIFixed;
	/// <summary>
	/// Set through SetSleeping and cleared by Coll on the first hit from the Player layer.
	/// </summary>
	public bool amISleeping;
	public int myWidth;
	public int myHeight;
	public int myRotation;
	public bool hasScript;
	public bool isText;
	public float scaleMultiplier = 64;
	public Vector2 shapeColorCoords;
	public Vector2 outlineColorCoords;
	public SpriteRenderer shape;
	public SpriteRenderer shapeOutline;
	
	public bool usesColor = true;
	public bool usesOpacity = true;
	public int maxWidth = 400;
	public int maxHeight = 400;
	public int minWidth = 1;
	public int minHeight = 1;
	public bool usesInteractive = true;
	public bool usesFixed = true;
	public bool doesUseSleeping = true;

// FUNCTIONS ========================================
	public void SetPosition(float x, float y) {
		// Moves the parent so the fill and outline move together, keeping the current z.
		if (myParent != null) {
			myParent.transform.localPosition = new Vector3(x,y,myParent.transform.localPosition.z);
		} else {
			gameObject.transform.localPosition = new Vector3(x,y,gameObject.transform.localPosition.z);
		}
	}

	public void StartUp(bool inEditor) {
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		if (inEditor) {
			// ui is looked up only in the editor, and isTouched needs it, so touch checks depend
			// on StartUp(true).
			ui = Camera.main.gameObject.GetComponent<LevelEditorUI>();
		}

		if (!isText) {
			// Depends on the child order under the parent: child 0 is the fill and child 1 is the
			// outline.
			shape = gameObject.transform.parent.GetChild(0).GetComponent<SpriteRenderer>();
			shapeOutline = gameObject.transform.parent.GetChild(1).GetComponent<SpriteRenderer>();
			myParent = gameObject.transform.parent.gameObject;
		}
		
		if (inEditor) {
			ui.AddTouchObject(gameObject);
		}
	}
	
	public void SetWidth(int width) {
		myWidth = width;
		if (!isText) {
			shape.gameObject.transform.localScale = new Vector3(myWidth,shape.gameObject.transform.localScale.y,shape.gameObject.transform.localScale.z);
			float outlineWidth = 1.0f;
			// The outline is the fill scale plus 1 on each axis, so a width of 10 and a height of
			// 4 give an outline of 11 by 5, which shows as a border around the fill.
			shapeOutline.gameObject.transform.localScale = new Vector3(shape.gameObject.transform.localScale.x+outlineWidth,shape.gameObject.transform.localScale.y+outlineWidth,shape.gameObject.transform.localScale.z+outlineWidth);
		} else {
			gameObject.transform.localScale = new Vector3(myWidth,gameObject.transform.localScale.y,gameObject.transform.localScale.z);
		}
	}
	
	public void SetHeight(int height) {
		myHeight = height;
		if (!isText) {
			shape.gameObject.transform.localScale = new Vector3(shape.gameObject.transform.localScale.x,myHeight,shape.gameObject.transform.localScale.z);
			float outlineWidth = 1.0f;
			shapeOutline.gameObject.transform.localScale = new Vector3(shape.gameObject.transform.localScale.x+outlineWidth,shape.gameObject.transform.localScale.y+outlineWidth,shape.gameObject.transform.localScale.z+outlineWidth);
		} else {
			gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x,myHeight,gameObject.transform.localScale.z);
		}
	}
	
	public void SetRotation(int rotation) {
		myRotation = rotation;
		if (!isText) {
			// Sets the z angle to rotation degrees and gives the outline the same angle, so it
			// stays lined up with the fill.
			shape.gameObject.transform.localRotation = Quaternion.Euler(shape.gameObject.transform.localRotation.x,shape.gameObject.transform.localRotation.y,rotation);
			shapeOutline.gameObject.transform.localRotation = Quaternion.Euler(shape.gameObject.transform.localRotation.x,shape.gameObject.transform.localRotation.y,rotation);
		} else {
			gameObject.transform.localRotation = Quaternion.Euler(gameObject.transform.localRotation.x,gameObject.transform.localRotation.y,rotation);
		}
	}
	
	public void SetFixed(bool isFixed) {
		// Only stores the flag; Sleep reads it when deciding whether to free the body.
		if (!usesFixed) {
			return;
		}
		
		amIFixed = isFixed;
	}
	
	public void SetInteractive(bool isInteractive) {
		if (!usesInteractive) {
			return;
		}
		
		amIInteractive = isInteractive;
		// A solid collider makes the object block others, while a trigger lets them pass through.
		// Rectangle, circle and triangle use their own collider. The soccer ball uses the circle
		// collider on the parent's first child, and any other positive type uses a box collider on
		// that child.
		if (amIInteractive) {
			if (objectType == (int)Shapes.Rectangle) {
				gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
			} else if (objectType == (int)Shapes.Circle) {
				gameObject.GetComponent<CircleCollider2D>().isTrigger = false;
			} else if (objectType == (int)Shapes.Triangle) {
				gameObject.GetComponent<PolygonCollider2D>().isTrigger = false;
			} else if (objectType == (int)Shapes.SoccerBall) {
				gameObject.transform.parent.GetChild(0).GetComponent<CircleCollider2D>().isTrigger = false;
			} else if (objectType > 0) {
				gameObject.transform.parent.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
			}
		} else {
			if (objectType == (int)Shapes.Rectangle) {
				gameObject.GetComponent<BoxCollider2D>().isTrigger = true;
			} else if (objectType == (int)Shapes.Circle) {
				gameObject.GetComponent<CircleCollider2D>().isTrigger = true;
			} else if (objectType == (int)Shapes.Triangle) {
				gameObject.GetComponent<PolygonCollider2D>().isTrigger = true;
			} else if (objectType == (int)Shapes.SoccerBall) {
				gameObject.transform.parent.GetChild(0).GetComponent<CircleCollider2D>().isTrigger = true;
			} else if (objectType > 0) {
				gameObject.transform.parent.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
			}
		}
	}
	
	public void SetSleeping(bool isSleeping) {
		if (!doesUseSleeping) {
			return;
		}
		
		amISleeping = isSleeping;
	}
	
	public void UpdateShapeColor(Color shapeCol) {
		if (!usesColor) {
			return;
		}
		
		myColor = shapeCol;
		
		if (isText) {
			// Alpha comes from myOpacity, so a colour change keeps the current opacity.
			gameObject.GetComponent<TextMesh>().color = new Color(myColor.r,myColor.g,myColor.b,myOpacity);
		} else {
			shape.color = new Color(myColor.r,myColor.g,myColor.b,myOpacity);
		}
	}
	
	public void UpdateOutlineColor(Color outlineCol) {
		// Text has no outline, so only shapes take an outline colour.
		if (!usesColor || isText) {
			return;
		}
		
		myOutlineColor = outlineCol;
		shapeOutline.color = new Color(myOutlineColor.r,myOutlineColor.g,myOutlineColor.b,myOpacity);
	}
	
	public void UpdateOpacity(float opacity) {
		if (!usesOpacity) {
			return;
		}
		
		myOpacity = opacity;
		if (isText) {
			// Keeps the current colour and replaces only the alpha. Text has a single colour,
			// while shapes have a fill and an outline.
			gameObject.GetComponent<TextMesh>().color = new Color(gameObject.GetComponent<TextMesh>().color.r,gameObject.GetComponent<TextMesh>().color.g,gameObject.GetComponent<TextMesh>().color.b,myOpacity);
		}
		if (!isText) {
			shape.color = new Color(shape.color.r,shape.color.g,shape.color.b,myOpacity);
		}
		if (!isText) {
			shapeOutline.color = new Color(shapeOutline.color.r,shapeOutline.color.g,shapeOutline.color.b,myOpacity);
		}
	}

	public void Coll(Collision2D coll) {
		// The flag is cleared at once, so further hits during the delay do not start Sleep again.
		if (amISleeping && coll.gameObject.layer == LayerMask.NameToLayer("Player")) {
			amISleeping = false;
			StartCoroutine("Sleep");
		}
	}
	
	IEnumerator Sleep() {
		// Waits 0.03 seconds, then makes the body dynamic by clearing isKinematic.
		yield return new WaitForSeconds(0.03f);

		// Text keeps its Rigidbody2D on itself. The soccer ball is freed even when fixed. Other
		// shapes use the parent's body and stay kinematic when fixed. A missing body is skipped.
		if (objectType == (int)Shapes.Text) {
			if (GetComponent<Rigidbody2D>()) {
				GetComponent<Rigidbody2D>().isKinematic = false;
			}
		} else if (objectType == (int)Shapes.SoccerBall) {
			if (transform.parent.gameObject.GetComponent<Rigidbody2D>()) {
				transform.parent.gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
			}
		} else {
			if (!amIFixed && transform.parent.gameObject.GetComponent<Rigidbody2D>()) {
				transform.parent.gameObject.GetComponent<Rigidbody2D>().isKinematic = false;
			}
		}
	}

	public bool isTouched() {
		bool touched = false;
		
		// A single touch counts only in the frame it began. Any other touch count falls back to a
		// left mouse press in this frame.
		if (Input.touchCount == 1) {
	        if (Input.touches[0].phase == TouchPhase.Began) {
				Vector3 wp = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				Vector2 touchPos = new Vector2(wp.x, wp.y);
				
				// A press outside the editor area never selects an object.
				if (!ui.InEditorBoundaries(Input.GetTouch(0).position.x,Input.GetTouch(0).position.y)) {
					return false;
				}
				
				// These types keep their collider on the parent's first child, not on this object.
				if (objectType == (int)Shapes.Beam || objectType == (int)Shapes.Log || objectType == (int)Shapes.Rail || objectType == (int)Shapes.ArrowGun || objectType == (int)Shapes.HarpoonGun || objectType == (int)Shapes.Landmine || objectType == (int)Shapes.Spikes || objectType == (int)Shapes.WreckingBall || objectType == (int)Shapes.Boost || objectType == (int)Shapes.Fan || objectType == (int)Shapes.BoostPlatform || objectType == (int)Shapes.BuildingA || objectType == (int)Shapes.BuildingB || objectType == (int)Shapes.Glass || objectType == (int)Shapes.SoccerBall || objectType == (int)Shapes.TrashCan || objectType == (int)Shapes.FinishingPad || objectType == (int)Shapes.WaterBottle) {
					// OverlapPoint returns a single collider, so when several colliders overlap
					// the point, only the one it returns counts as touched.
					if (gameObject.transform.parent.GetChild(0).GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPos)) {
						touched = true;
					}
				} else {
					if (GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPos)) {
						touched = true;
					}
				}
            }
		} else {
				if (Input.GetMouseButtonDown(0)) {
					Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					Vector2 touchPos = new Vector2(wp.x, wp.y);
					
					if (!ui.InEditorBoundaries(Input.mousePosition.x,Input.mousePosition.y)) {
						return false;
					}
					
					if (objectType == (int)Shapes.Beam || objectType == (int)Shapes.Log || objectType == (int)Shapes.Rail || objectType == (int)Shapes.ArrowGun || objectType == (int)Shapes.HarpoonGun || objectType == (int)Shapes.Landmine || objectType == (int)Shapes.Spikes || objectType == (int)Shapes.WreckingBall || objectType == (int)Shapes.Boost || objectType == (int)Shapes.Fan || objectType == (int)Shapes.BoostPlatform || objectType == (int)Shapes.BuildingA || objectType == (int)Shapes.BuildingB || objectType == (int)Shapes.Glass || objectType == (int)Shapes.SoccerBall || objectType == (int)Shapes.TrashCan || objectType == (int)Shapes.FinishingPad || objectType == (int)Shapes.WaterBottle) {
						if (gameObject.transform.parent.GetChild(0).GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPos)) {
							touched = true;
						}
					} else {
						if (GetComponent<Collider2D>() == Physics2D.OverlapPoint(touchPos)) {
							touched = true;
						}
					}
				}
		}
		
		return touched;
	}
}
