/// <summary>
/// Kinds of stat effect: users, money, their rates, rating, defeat and victory.
/// </summary>
public enum StatEffectType
{
    USER,
    MONEY,
    USER_RATE,
    MONEY_RATE,
    RATING_MOD,
    RATING_SET,
    DEFEAT,
    VICTORY
}
