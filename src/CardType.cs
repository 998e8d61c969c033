/// <summary>
/// Normal must stay 0: a hand card's type is saved as an int and a missing key reads 0.
/// </summary>
public enum CardType
{
	Normal = 0,
	Joker,
	Bomb
}
