/// <summary>
/// An object kept by ObjArrayPool under its own type key.
/// </summary>
public interface IKeyPoolObj
{
    int ObjType { get; }

    void reset();
    void destory();
}
