/*
 * Parses the colours JSON on the first read of Datas and caches the list, so later reads return
 * the same list without loading the asset again.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>The colours of the colour tools, read once from resources/coloring/colors.</summary>
public static class ColorDatas
{
    public class ColorData
    {
        public string name;
        public Color color;
    }

    private static List<ColorData> datas;

    public static List<ColorData> Datas
    {
        get
        {
            if (datas == null)
            {
                datas = new List<ColorData>();
                foreach (JsonData item in JsonMapper.ToObject(Resources.Load<TextAsset>("coloring/colors").text))
                {
                    // Each entry is read as name, r, g and b, with the channels cast from double
                    // to float; alpha stays 1.
                    datas.Add(new ColorData { name = (string)item["name"], color = new Color((float)(double)item["r"], (float)(double)item["g"], (float)(double)item["b"]) });
                }
            }
            return datas;
        }
    }
}
