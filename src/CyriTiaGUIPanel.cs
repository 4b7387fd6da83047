#pragma warning disable 0168

using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using RalroRo.Extensions;
using RalroRo.Actions;

/// <summary>
/// Panel osztaly ez tartalmazza es mozgatja a tobbi elemet
/// </summary>
public class CyriTiaGUIPanel : CyriTiaGUIBase {
	#region Variables
	/// <summary>
	/// Minden elem relative aspect ratiot befolyasolo tenyezoje 
	/// </summary>
	[HideInInspector]
	public float TileWidth = 1f;
	[HideInInspector]
	public float TileHeight = 1f;
	/// <summary>
	/// A szerkesztoben tarolt sorok es oszlopok szama
	/// </summary>
	public int Rows;
	public int Columns;
	public int BaseDepth;
	[HideInInspector]
	public float MarkerWidth;
	[HideInInspector]
	public float MarkerHeight;
	[HideInInspector]
	public CyriTiaGUIBase SelectedElement;

    private Vector3 LocalPosition;

	[HideInInspector]
	public List<KeyValuePair<CyriTiaGUIBase, CyriTiaGUIBase>> SelectedElements = new List<KeyValuePair<CyriTiaGUIBase, CyriTiaGUIBase>>();

	[HideInInspector]
	public Sprite DrawingElement;

	[HideInInspector]
	public GameObject TemprarySprite;

	[HideInInspector]
	public EditorMode eMode;
	[HideInInspector]
	public DrawMode dMode;
	[HideInInspector]
    public Vector3 MarkerPosition;

    public Dictionary<string, CyriTiaGUIBase> CyriTiaGuiElements;

	private SpriteManager[] Managers;
	#endregion
	#region Methods
	/// <summary>
	/// The 1000x1000 starting size is replaced by the screen size in SetPanel unless FixedPosition
	/// is set outside play mode.
	/// </summary>
	public CyriTiaGUIPanel() {
		Columns = 1000;
		Rows = 1000;
	}
	/// <summary>
	/// Visszaadja a panel AspectRatio-ját.
	/// </summary>
	public float AspectRatio {
		get {
			// Width divided by height, for example 1920/1080 ≈ 1.78.
			return (float)Columns / (float)Rows;
		}
	}
	
	/// <summary>
	/// calculates and sets the panel's depth
	/// </summary>
	public override void CalculateDepth() {
		Depth = base.gameObject.Depth() * 2 + BaseDepth;
	}
	
	public override void Paint() {
		// The panel size must be set before the camera and the element layout, because both read
		// Rows and Columns.
		SetPanel();
		CyriTiaGUICamera.Set(new Vector2(Columns, Rows));
		SetElementsPosition();
		Managers = this.transform.GetComponentsInChildren<SpriteManager>();
		foreach (SpriteManager manager in Managers) {
			// The editor repaint clears each manager and rebuilds every sprite. PaintEditor on
			// labels also empties their pools, so no stale references remain.
			manager.Clear();
			CyriTiaGUIBase[] elements = manager.GetComponentsInChildren<CyriTiaGUIBase>();
			foreach (CyriTiaGUIBase el in elements) {
				el.PaintEditor();
			}
			manager.Draw();
			manager.SortDrawingOrder();
			manager.UpdateBounds();
		}
	}

	/// <summary>
	/// Panel indtatasi sorendje 
	/// </summary>
	public override void RalroRoAwake() {
		// Same order as Paint, but elements keep their existing pools.
		SetPanel();
		CyriTiaGUICamera.Set(new Vector2(Columns, Rows));
		SetElementsPosition();
		Managers = this.transform.GetComponentsInChildren<SpriteManager>();
		foreach (SpriteManager manager in Managers) {
			
			CyriTiaGUIBase[] elements = manager.GetComponentsInChildren<CyriTiaGUIBase>();
			foreach (CyriTiaGUIBase el in elements) {
				el.Paint();
			}

			manager.SortDrawingOrder();
			manager.UpdateBounds();
		}
	}
	
	/// <summary>
	/// Az elemek kivetitese az adott panelra
	/// </summary>
	private void SetPanel() {
        cachedTransform.localScale = Vector3.one;
		// In play mode the screen size always applies.
		if (!FixedPosition || Application.isPlaying) {
			Rows = Screen.height;
			Columns = Screen.width;
		}
	}

	public static Vector2 GetMainGameViewSize()
	{
		// Reads the editor game view size through a non-public editor method, so it works only
		// inside the editor.
		Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
		System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		return (Vector2)GetSizeOfMainGameView.Invoke(null,null);
	}

    /// <summary>
    /// A panelhez tartozo CyriTiaGUI elemek pozicionalasa
    /// </summary>
	public void SetElementsPosition() {
       
        List<CyriTiaGUIBase> elements = (cachedTransform).GetComponentsInChildren<CyriTiaGUIBase>().ToList();    
        CyriTiaGuiElements = new Dictionary<string,CyriTiaGUIBase>();
        elements.ForEach(delegate(CyriTiaGUIBase g) {
            // Scale is set before position, because SetWorldPosition reads localScale.
            g.SetWorldScale();
            g.SetWorldPosition();
        });    
	}

	/// <summary>
	/// Panel elrejtese 
	/// </summary>
	public void Hide() {
		// Managers is assigned only in Paint or RalroRoAwake, so it must be called after one of
		// those.
		foreach (SpriteManager manager in Managers) {
			manager.Clear(); 
		}
	}
	#endregion
	#region CyriTia functions
	/// <summary>
	/// CyriTiaGUIElement feluldefinialasa 
	/// </summary>
	/// <param name="vector3"></param>
	public override void Move(Vector3 vector3) {
		LocalPosition = vector3;
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}
	
	/// <summary>
	/// CyriTiaGUIElement feluldefinialasa
	/// </summary>
	/// <param name="vector3"></param>
	public override void Translate(Vector3 vector3) {
		LocalPosition += vector3;
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}
	
	/// <summary>
	/// Panel 
	/// </summary>
	public override void Move() {
		foreach (KeyValuePair <string, CyriTiaGUIBase> el in Elements) {
			el.Value.Move();
		}
	}
	#endregion
}
