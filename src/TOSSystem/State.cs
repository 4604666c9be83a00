namespace TOSSystem
{
    // T 为具体状态类型，状态机按类型索引状态
    public abstract class State<T> : BaseState where T : State<T>
    {
    }
}
