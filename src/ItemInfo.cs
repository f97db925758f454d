/*
 * Holds a width and a height as two integers, set through the constructor or later through the
 * Width and Height properties.
 */
using SimpleJSON;
using UnityEngine;


/// <summary>
/// 信息存储
/// </summary>
public class ItemInfo 
{
    private int height;
    private int width;
    public ItemInfo(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    public int Height { get => height; set => height = value; }
    public int Width { get => width; set => width = value; }
}
