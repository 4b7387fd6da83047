/*
 * Base component for GUI elements laid out on their panel's grid. Position and size are stored as
 * fractions of the panel's Columns and Rows (MatrixPosition, MaxScale) and turned into world
 * transforms. When RatioDependent is set, those transforms are corrected for the panel's aspect
 * ratio. Panel and SpriteManager are looked up lazily from the object or its ancestors and cached.
 * SetMatrixPosition and SetMatrixScale capture the fractions from the current transform. Paint
 * caches components on its first call and then runs SetWorldScale, which records the OriginalSize
 * that the pulse and pop animations scale around. Move, Translate, SetVisible and SetAlpha pass
 * down through Elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalroRo;
using RalroRo.Extensions;
using UnityEngine;

[Serializable]
public class CyriTiaGUIBase : RalroRoBehaviour 
{
    /// <summary>
    /// World z is -Depth, so an element left at this default sits at z = 1.
    /// </summary>
    public const int DepthInitValue = -1;

    public bool isButton = false;

    public bool Pulsing = false;

    /// <summary>
    /// PopEnumerator calls this with the game object's name.
    /// </summary>
    public delegate void OnButtonHit( string id );

    public enum TopCenterBottom
    {
        Top,
        Center,
        Bottom
    }
    
    /// <summary>
    /// Set only by the base SetWorldScale. Until that runs it is Vector3.zero, and Pulsing or Pop
    /// would shrink the element to nothing.
    /// </summary>
    protected Vector3 OriginalSize;
    
    public bool FixedPosition = false;
    
    public SpriteAlignment Alignment;
    
    /// <summary>
    /// Fractions of the panel size: (0.5, 0.5) on a 10 by 6 panel maps to world (5, 3).
    /// </summary>
    public Vector2 MatrixPosition = Vector2.zero;
    
    /// <summary>
    /// Size as fractions of the panel's Columns and Rows, read by SetWorldScale and
    /// SetWorldPosition.
    /// </summary>
    public Vector2 MaxScale;

    public int Depth = DepthInitValue;

    /// <summary>
    /// Prefers a CyriTiaGUIPanel on this object, otherwise the one found by FindParentOfType among
    /// ancestors. The result is cached after the first lookup.
    /// </summary>
    public CyriTiaGUIPanel Panel 
    {
        get 
        {            
            if( panel == null )
            {
                panel = gameObject.GetComponent<CyriTiaGUIPanel>() ? gameObject.GetComponent<CyriTiaGUIPanel>() : 
                        gameObject.FindParentOfType( typeof( CyriTiaGUIPanel ) ).GetComponent<CyriTiaGUIPanel>();
            }
            
            return panel;   
        }
    }
    
    private CyriTiaGUIPanel panel;
    
    public SpriteManager SpriteManager
    {
        get
        {
            if( spriteManager == null )
            {
                spriteManager = gameObject.FindParentOfType( typeof( SpriteManager ) ).GetComponent<SpriteManager>();
            }
            
            return spriteManager;
        }
    }
    
    private SpriteManager spriteManager;
    
    /// <summary>
    /// Pop only starts while this is true, and subclasses compare against it in SetVisible.
    /// </summary>
    protected bool activeSelf = true;
    
    public bool RatioDependent = true;
    
    private bool firstDraw = true;

    private Dictionary<string, CyriTiaGUIBase> elements; 
    
    /// <summary>
    /// Built on first access and never rebuilt, so children added after that (for example by
    /// AddChild) are not included. Children under a child SpriteManager are merged into the same
    /// level. Entries are keyed by object name, and Dictionary.Add throws if two names repeat.
    /// </summary>
    public Dictionary<string, CyriTiaGUIBase> Elements
    {
        get
        {
            if( elements != null )
            {
                return elements;
            }

            elements = new Dictionary<string, CyriTiaGUIBase>();
            
            foreach( Transform child in transform )
            {
                if( child.GetComponent<CyriTiaGUIBase>() )
                {
                    elements.Add( child.name, child.GetComponent<CyriTiaGUIBase>() );
                }
                else if( child.GetComponent<SpriteManager>() )
                {
                    foreach( Transform subTransform in child.GetComponent<SpriteManager>().transform )
                    {
                        if( subTransform.GetComponent<CyriTiaGUIBase>() )
                        {
                            elements.Add( subTransform.name, subTransform.GetComponent<CyriTiaGUIBase>() );                   
                        }
                    }
                }
            }
            
            return elements;
        }
    }
    
    public Color ColorTint = Color.white;
    
    /// <summary>
    /// Dictionary lookup, so an unknown name throws KeyNotFoundException.
    /// </summary>
    public CyriTiaGUIBase this[string key] 
    { 
        get 
        { 
            return Elements[key]; 
        } 
    }
    
    // Update is called once per frame
    public void Update () 
    {            
        if( Pulsing )
        {
            // |sin(3t)| runs between 0 and 1 with a period of about 1.05 s, so the scale swings
            // between 95% and 105% of OriginalSize. The lerp is done in Vector2, so localScale.z
            // comes out 0.
            cachedTransform.localScale = Vector2.Lerp( OriginalSize * 0.95f, OriginalSize * 1.05f, Mathf.Abs( Mathf.Sin( Time.time * 3.0f ) ) );
            Transform();
        }
    }
    
    /// <summary>
    /// Started by name so that StopCoroutine(string) can cancel a pop already running before the
    /// new one begins. Input is flagged as pressed only when a pop actually starts.
    /// </summary>
    public void Pop( OnButtonHit callback, bool disableInputTillPop = true )
    {
        StopCoroutine( "PopEnumerator" );

        if( activeSelf )
        {
            StartCoroutine( "PopEnumerator", callback );
        
            if( disableInputTillPop )
            {
                InputManager.IsButtonPressed = true;
            }
        }
    }
    
    /// <summary>
    /// Grows to 120% of OriginalSize and back, then calls the callback with the object's name. Each
    /// frame moves at least 0.2. At 60 fps, deltaTime * 10 is about 0.17, so 0.2 wins and each half
    /// takes about five frames. Lerp clamps t, so overshooting past 1 or below 0 does no harm.
    /// </summary>
    public virtual IEnumerator PopEnumerator( OnButtonHit callback )
	{
		float scale = 0.0f;
		Vector3 targetSize = OriginalSize * 1.2f;
		
		while( scale < 1.0f )
		{
			scale += Mathf.Max( 0.2f, Time.deltaTime * 10.0f );
			cachedTransform.localScale = Vector2.Lerp( OriginalSize, targetSize, scale );
			Transform();
			yield return null;
		}

		// The first loop can end slightly above 1, so the shrink starts from exactly 1.
		scale = 1.0f;
		
		while( scale > 0.0f )
		{
			scale -= Mathf.Max( 0.2f, Time.deltaTime * 10.0f );
			cachedTransform.localScale = Vector2.Lerp( OriginalSize, targetSize, scale );
			Transform();
			yield return null;
		}

		// Restores the exact size, since the last shrink step may not land on it.
		cachedTransform.localScale = OriginalSize;

		if( callback != null )
		{
			callback( gameObject.name );
		}
	}
    
    /// <summary>
    /// Assigns cachedTransform itself because it can run before Paint has cached components. It
    /// uses world position: x = 2.5 on a 10-column panel gives 0.25.
    /// </summary>
    public void SetMatrixPosition()
    {                 
        cachedTransform = transform;
        MatrixPosition = new Vector2( cachedTransform.position.x / Panel.Columns, cachedTransform.position.y / Panel.Rows );
    }
    
    /// <summary>
    /// Relies on cachedTransform already being set, for example by SetMatrixPosition or Paint.
    /// </summary>
    public void SetMatrixScale()
    {
        MaxScale = new Vector2( cachedTransform.lossyScale.x / Panel.Columns, cachedTransform.lossyScale.y / Panel.Rows );
    }
    
    /// <summary>
    /// Without ratio dependence, MatrixPosition (0.5, 0.25) on a 10 by 6 panel with Depth 2 gives
    /// (5, 1.5, -2).
    /// </summary>
    public virtual void SetWorldPosition()
    {     
        //If object is panel. Its always 0,0. Exit.
        if( GetCachedComponent<CyriTiaGUIPanel>() )
        {
            return;
        }
        
        if( !RatioDependent )
        {
            cachedTransform.position = new Vector3( Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth );
        }
        else
        {
            // f compares the element's height-to-width fraction with the panel's aspect ratio. For
            // MaxScale (0.2, 0.4) and AspectRatio 1.5, f = 2 / 1.5 ≈ 1.33, so the y branch runs.
            float f = ( MaxScale.y / MaxScale.x ) / Panel.AspectRatio;

            if( f > 1.0f )
            {
                // Adds an offset along y scaled by (f - 1) and the local height. The sign term (+1
                // above the middle, -1 otherwise) chooses which side MaxScale.y / f is added on.
                cachedTransform.position = new Vector3( Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth ).AddY( ( f - 1.0f ) * ( cachedTransform.localScale.y * ( MatrixPosition.y - .5f + ( MaxScale.y ) / ( f * ( MatrixPosition.y - .5f > 0 ? 1 : -1 ) ) ) ) );
            }
            else
            {
                // Inverted so that f is again above 1 and the same offset form works on the x
                // axis.
                f = 1.0f / f;
                cachedTransform.position = new Vector3( Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth ).AddX( ( f - 1.0f ) * ( cachedTransform.localScale.x * ( MatrixPosition.x - .5f + ( MaxScale.x ) / ( f * ( MatrixPosition.x - .5f > 0 ? 1 : -1 ) ) ) ) );
            }
        }
    }
    
    /// <summary>
    /// Recomputes the position from the stored fractions, then redraws.
    /// </summary>
    public void SetDefaultWorldPosition()
    {
        SetWorldPosition();
        Transform();
    }
    
    /// <summary>
    /// f = AspectRatio * width fraction / height fraction. The grid size is divided by the parent's
    /// lossy scale, with z forced to 1, so the element's world size matches the grid. For example,
    /// 10 by 6 with MaxScale (0.5, 0.5) and parent scale 1 gives (5, 3, -Depth). When f &gt; 1, x
    /// is divided by f; otherwise y is multiplied by f. A parent transform is required.
    /// </summary>
    public virtual void SetWorldScale()
    {     
        //If object is panel, its scale is left as is.
        if( GetCachedComponent<CyriTiaGUIPanel>() )
        {
            return;
        }
        
        var f = Panel.AspectRatio * ( MaxScale.x /MaxScale.y );

        if( !RatioDependent )
        {
            cachedTransform.localScale = new Vector3( Panel.Columns * MaxScale.x, Panel.Rows * MaxScale.y, -Depth ).Div( cachedTransform.parent.lossyScale.SetZ( 1.0f ) );
        }
        else if( f > 1.0f )
        {
            cachedTransform.localScale = new Vector3( Panel.Columns * MaxScale.x, Panel.Rows * MaxScale.y, -Depth ).Div( cachedTransform.parent.lossyScale.SetZ( 1.0f ) ).DivX( f );
        }
        else
        {
            cachedTransform.localScale = new Vector3( Panel.Columns * MaxScale.x, Panel.Rows * MaxScale.y, -Depth ).Div( cachedTransform.parent.lossyScale.SetZ( 1.0f ) ).MulY( f );
        }
        
        // Recorded as the rest size for the pulse and pop animations.
        OriginalSize = cachedTransform.localScale;
    }
    
    /// <summary>
    /// Copies the chosen axes from the parent's fractions. It throws when the parent has no
    /// CyriTiaGUIBase.
    /// </summary>
    public void SetMatrixPositionToParent( bool x, bool y )
    {
        if( cachedTransform.parent.GetComponent<CyriTiaGUIBase>() )
        {
            if( x )
            {
                MatrixPosition.x = cachedTransform.parent.GetComponent<CyriTiaGUIBase>().MatrixPosition.x;
            }
            
            if( y )
            {
                MatrixPosition.y = cachedTransform.parent.GetComponent<CyriTiaGUIBase>().MatrixPosition.y;
            }
        }
        else
        {
            throw new Exception( "There is no onederguibase attached to parent. " + cachedGameObject.name );
        }
    }
    
    /// <summary>
    /// Same pattern as SetMatrixPositionToParent, applied to MaxScale.
    /// </summary>
    public void SetMatrixScaleToParent( bool x, bool y )
    {
        if( cachedTransform.parent.GetComponent<CyriTiaGUIBase>() )
        {
            if( x )
            {
                MaxScale.x = cachedTransform.parent.GetComponent<CyriTiaGUIBase>().MaxScale.x;
            }

            if( y )
            {
                MaxScale.y = cachedTransform.parent.GetComponent<CyriTiaGUIBase>().MaxScale.y;
            }
        }
        else
        {
            throw new Exception( "There is no onederguibase attached to parent. " + cachedGameObject.name );
        }
    }
    
    /// <summary>
    /// Copies the parent's tint and throws when the parent has no CyriTiaGUIBase.
    /// </summary>
    public void SetColorToParent()
    {
        if( cachedTransform.parent.GetComponent<CyriTiaGUIBase>() )
        {
            ColorTint = cachedTransform.parent.GetComponent<CyriTiaGUIBase>().ColorTint;
        }
        else
        {
            throw new Exception( "There is no onederguibase attached to parent. " + cachedGameObject.name );
        }
    }
    
    /// <summary>
    /// Plain grid position, without the aspect-ratio offset SetWorldPosition may add.
    /// </summary>
    public Vector3 WorldPosition()
    {
        return new Vector3( Panel.Columns * MatrixPosition.x, Panel.Rows * MatrixPosition.y, -Depth );
    }
    
    /// <summary>
    /// Grid size in world units, not divided by the parent scale and not aspect-corrected.
    /// </summary>
    public Vector3 WorldScale()
    {        
        return new Vector3( Panel.Columns * MaxScale.x, Panel.Rows * MaxScale.y, -Depth );
    }
    
    /// <summary>
    /// The base element never reports a hit.
    /// </summary>
    public virtual bool HitTest( Vector2 mousePos, OnButtonHit callback = null )
    {
        return false;
    }
    
    /// <summary>
    /// The children's parameterless Move only recurses further in the base class. Any visible
    /// update comes from subclass overrides.
    /// </summary>
    public virtual void Move( Vector3 vector3 )
    {
        cachedTransform.position = vector3;
        
        foreach( KeyValuePair<string, CyriTiaGUIBase> entry in Elements )
        {
            entry.Value.Move();
        }
    }
    
    /// <summary>
    /// Relative form of Move: the offset is added to the current world position.
    /// </summary>
    public virtual void Translate( Vector3 vector3 )
    {
        cachedTransform.position += vector3;
        
        foreach( KeyValuePair<string, CyriTiaGUIBase> entry in Elements )
        {
            entry.Value.Move();
        }
    }
    
    public virtual void Move()
    {
        foreach( KeyValuePair<string, CyriTiaGUIBase> entry in Elements )
        {
            entry.Value.Move();
        }
    }
    
    public virtual void Transform()
    {   
    }
    
    /// <summary>
    /// SetText, SetTexture and Switch throw NotSupportedException unless a subclass overrides them.
    /// </summary>
    public virtual void SetText( string text )
    {
        throw new NotSupportedException();
    }

    public virtual void SetTexture( string spriteName )
    {
        throw new NotSupportedException();
    }
    
    public virtual void SetColor( Color c )
    {
    }
    
    //Called when the custom editor button is clicked.
    public virtual void PaintEditor()
    {
        Paint();
    }
    
    public virtual void Switch( bool on )
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Components must be cached before SetWorldScale, which reads cachedTransform.
    /// </summary>
    public virtual void Paint()
    {         
        if( firstDraw )
        {
            AssignCachedComponents();
            firstDraw = false;
        }
        
        SetWorldScale();
    }

    public virtual void CalculateDepth()
    {       
    }
    
    /// <summary>
    /// The base element itself has nothing to show or hide. It only forwards the call when
    /// affectChildrens is set.
    /// </summary>
    public virtual void SetVisible( bool enable, bool affectChildrens = false )
    {
        if( affectChildrens )
        {
            foreach( string key in Elements.Keys )
            {
                Elements[key].SetVisible( enable, affectChildrens );
            }
        }
    }
    
    public virtual void SetAlpha( float alpha, bool affectChildrens = false )
    {
        if( affectChildrens )
        {
            foreach( string key in Elements.Keys )
            {
                Elements[key].SetAlpha( alpha, affectChildrens );
            }
        }
    }
    
    public virtual void SetPercentage( float s, SpriteAlignment alignment )
    {
    }
    
    /// <summary>
    /// The instance is created with matrixPosition as its world position, then parented. Only the y
    /// of matrixPosition goes into the child's MatrixPosition; x keeps the prefab's value.
    /// GetComponentsInChildren includes the instance itself, so its SetWorldScale runs a second
    /// time after Paint.
    /// </summary>
    public CyriTiaGUIBase AddChild( GameObject prefab, Vector3 matrixPosition, string objName = null )
    {            
        GameObject inst = (GameObject)GameObject.Instantiate( prefab, matrixPosition, Quaternion.identity );

        CyriTiaGUIBase child = inst.GetComponent<CyriTiaGUIBase>();
        
        if( objName != null )
        {
            inst.name = objName;
        }    
        
        inst.transform.parent = cachedTransform;
        child.MatrixPosition = child.MatrixPosition.SetY( matrixPosition.y );
        
        child.SetWorldPosition();
        child.SetWorldScale();
        child.Paint();
        
        foreach( CyriTiaGUIBase subChild in inst.GetComponentsInChildren<CyriTiaGUIBase>() )
        {            
            subChild.SetWorldScale();
        }
        
        return child;
    }
}
