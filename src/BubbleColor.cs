/// <summary>
/// Bubble colour themes; GameScene's ColorNames and colour dialog follow this order.
/// </summary>
public enum BubbleColor
{
    BLUE,
    GRAY,
    PINK,
    TURQUOISE
}
