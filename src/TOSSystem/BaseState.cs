/*
 * Base for states run by StateManager; every hook is empty by default, so a subclass overrides
 * only those it needs.
 */
namespace TOSSystem
{
    public abstract class BaseState
    {
        // 所属状态机，以及切换时传入的参数
        public StateManager manager;
        public object context;

        public virtual void OnEnter(BaseState prev)
        {
        }

        public virtual void OnReEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit(BaseState next)
        {
        }
    }
}
