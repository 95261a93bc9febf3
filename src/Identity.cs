///把一个值包成引用，让几处共用它
public class Identity<T>
{
	/// <summary>
	/// Every holder of the same Identity sees a write made through any of them.
	/// </summary>
	public T Value { get; set; }
}
