/*
 * Counts down from a start value to zero, and reinit restores that start. A start of zero is over
 * at once, and InfiniteDownCounter never reports over.
 */
namespace uarm.Common.Tools {
    public class DownCounter {
        protected uint Value;
        protected uint StartValue;

        public DownCounter(uint start_value) {
            Value = StartValue = start_value;
        }

        public void reinit() { Value = StartValue; }

        public virtual bool isOver() { return Value == 0; }

        public virtual void minusOneStep() { Value--; }
    }

    public class InfiniteDownCounter : DownCounter {
        public InfiniteDownCounter() : base(0) { }

        public override bool isOver() { return false; }
    }
}
