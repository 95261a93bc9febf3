/// <summary>
/// An object kept by StackObjPool: reset cleans it for reuse, destory tears it down for good.
/// </summary>
public interface INoKeyPoolObj
{
    void reset();
    void destory();
}
