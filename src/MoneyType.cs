/// <summary>
/// Currency of a purchase; the name is shown in the confirm text.
/// </summary>
public enum MoneyType { Bucks }
