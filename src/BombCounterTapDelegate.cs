/// <summary>
/// Asked by the bomb counter when it is tapped; true when a bomb went off.
/// </summary>
public delegate bool BombCounterTapDelegate();
