using System.Collections.Generic;

/// <summary>The drawing area: the drawing contents of each picture, in the order of the pictures.</summary>
public static class Area
{
    public static List<DrawingContents> charactersDrawingContents = new List<DrawingContents>();
}
