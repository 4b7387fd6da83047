/*
 * A plain serializable record of a sprite's owner object, size, UV rectangle, offset and billboard
 * flag.
 */
using System;
using RalroRo.Extensions;
using RalroRo.Tools.MySQL;
using UnityEngine;


[Serializable]
public class SerializableSprite {
    public GameObject client;

    public float width;

    public float height;
    
    public Vector2 lowerLeftUV;

    public Vector2 UVdimension;

    public Vector2 offset;

    public bool billboarded;
}
