// A sprite that wraps the view. //Background.
using RalroRo;
using RalroRo.Extensions;
using UnityEngine;

/// <summary>
/// A background sprite that fills the panel along its wider side and keeps the height-to-width
/// ratio of its atlas element.
/// </summary>
public class CyriTiaGUIBackGround : CyriTiaGUIBase
{
    public Sprite Sprite;
    public string SpriteName;

    private Rect Rect;
    
    private Vector2 llUV;
    private Vector2 UV;
   
    public CyriTiaGUIBackGround( Sprite sprite, string sName )
    {
        Sprite = sprite;
        SpriteName = sName;
    }
    
    /// <summary>
    /// Unlike the base Move, this does not visit child Elements; it only sets its own position and
    /// redraws the sprite.
    /// </summary>
    public override void Move( Vector3 vector3 )
    {        
        transform.position = vector3;
        
        Sprite.Transform();
    }
    
    public override void Transform()
    {
        Sprite.Transform();
    }
    
    /// <summary>
    /// When no sprite exists yet, Paint creates one. Paint reads SpriteName through
    /// RefreshSpriteFromAtlas, so the name is assigned first. The atlas pixel rect is then turned
    /// into the sprite's lower-left UV and its UV size.
    /// </summary>
    public override void SetTexture( string spriteName )
    {
        SpriteName = spriteName;

        if( Sprite == null )
        {
            Paint();   
        }
        
        Rect = SpriteManager.Elements[SpriteName].rect;
        
        var llPixel = new Vector2( Rect.x, Rect.y );
        var lsPixel = new Vector2( Rect.width, Rect.height );
        
        Sprite.lowerLeftUV = SpriteManager.PixelCoordToUVCoord( llPixel );
        Sprite.uvDimensions = SpriteManager.PixelCoordToUVCoord( lsPixel );   
    }
    
    /// <summary>
    /// base.Paint caches components on the first call and runs this class's SetWorldScale before
    /// the sprite is added. AddSprite is called again on every Paint.
    /// </summary>
    public override void Paint()
    {        
        base.Paint();
        
        RefreshSpriteFromAtlas();
        Sprite = SpriteManager.AddSprite( gameObject, 1.0f, 1.0f, Rect, false );
        Sprite.SetColor( ColorTint );
        Sprite.SetDrawLayer( gameObject.Depth() );
    }
    
    public void RefreshSpriteFromAtlas()
    {
        Rect = SpriteManager.Elements[SpriteName].rect;
    }
    
    /// <summary>
    /// Centres the background on the panel: 10 columns and 6 rows give (5, 3, Depth). The z here is
    /// Depth, where the base class uses -Depth.
    /// </summary>
    public override void SetWorldPosition()
    {                            
        transform.position = new Vector3( Panel.Columns * 0.5f, Panel.Rows * 0.5f, Depth );
    }
    
    public override void SetWorldScale()
    {
        // For a 200 by 100 pixel element, heightOverWidth is 0.5. On a wide panel (AspectRatio >
        // 1) the width is Columns and the height is 0.5 * Columns. Otherwise the height is Rows
        // and the width is Rows / 0.5 = 2 * Rows.
        float heightOverWidth = SpriteManager.Elements[SpriteName].rect.height / SpriteManager.Elements[SpriteName].rect.width;

        Debug.Log( Panel.AspectRatio );
        
        if( Panel.AspectRatio > 1.0f )
        {
            transform.localScale = new Vector3( Panel.Columns, heightOverWidth * Panel.Columns, Depth );
        }
        else
        {
            transform.localScale = new Vector3( Panel.Rows / heightOverWidth, Panel.Rows, Depth );
        }
    }
    
    /// <summary>
    /// Children are not visited here, whatever affectChildrens is. Only the sprite is shown or
    /// hidden through the SpriteManager.
    /// </summary>
    public override void SetVisible( bool enable, bool affectChildrens = false )
    {
        if( enable == activeSelf )
        {
            return;
        }
        
        if( enable && !activeSelf )
        {
            SpriteManager.ShowSprite( Sprite );
        }
        else if( !enable && activeSelf )
        {
            SpriteManager.HideSprite( Sprite );
        }
    }
}
