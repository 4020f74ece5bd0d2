using UnityEngine;

public partial class VotesData
{
    public VotesInfoStruct[] VotesInfo;

    /// <summary>
    /// One bar of a votes row: its count and its colour.
    /// </summary>
    public struct VotesInfoStruct
    {
        public int Value;
        public Color Color_Bg;

        public VotesInfoStruct(Color color, int value)
        {
            Color_Bg = color;
            Value = value;
        }
    }
}
