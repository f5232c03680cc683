/// <summary>
/// Two values kept together, such as an event parameter's name and value.
/// </summary>
public class Pair<TFirst, TSecond> {
	public TFirst First;
	public TSecond Second;

	public Pair(TFirst first, TSecond second) {
		First = first;
		Second = second;
	}
}

public static class Pair {
	public static Pair<TFirst, TSecond> Create<TFirst, TSecond>(TFirst first, TSecond second) {
		return new Pair<TFirst, TSecond>(first, second);
	}
}
