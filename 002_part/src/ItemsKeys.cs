/// <summary>
/// Both enums number directions by numeric keypad layout: 7 8 9 top row, 4 5 6 middle, 1 2 3
/// bottom.
/// </summary>
enum MoveKeys : int
{
    End = 1,
    Down = 2,
    Next = 3,
    PageDown = 3,
    Left = 4,
    Right = 6,
    Home = 7,
    Up = 8,
    Prior = 9,
    PageUp = 9
}
enum ScreenPosition : int
{
    Top = 8,
    Left = 4,
    Right = 6,
    Bottom = 2,
    LeftTop = 7,
    RightTop = 9,
    LeftBottom = 1,
    RightBottom = 3,
    Center = 5
}
