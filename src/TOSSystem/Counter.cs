/*
 * Accumulates time toward a fixed length: callers Tick it with frame time and read progress.
 */
namespace TOSSystem
{
    // 计时器：duration 为已经过的时间，length 为总长
    public class Counter
    {
        public float duration { get; set; }
        public float length { get; private set; }

        public Counter(float length)
        {
            this.length = length;
        }

        public void Reset()
        {
            duration = 0f;
        }

        public void Tick(float dt)
        {
            duration += dt;
        }

        public float Percent()
        {
            // A zero or negative length reads as done; otherwise the ratio is not clamped, so 3
            // elapsed of a length of 2 gives 1.5.
            return length > 0f ? duration / length : 1f;
        }

        public bool IsExpired()
        {
            return duration >= length;
        }
    }
}
