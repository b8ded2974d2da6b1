namespace Assets.Scripts
{
    /// <summary>The screen corner or edge that SetRadar places the compass at.</summary>
    public enum Alignment
    {
        None,
        LeftTop,
        RightTop,
        LeftBot,
        RightBot,
        MiddleTop,
        MiddleBot
    }
}
