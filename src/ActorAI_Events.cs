using System.Collections.Generic;
using UnityEngine;

namespace Skill_Expression
{
    /// <summary>
    /// One behaviour of the enemy AI, described by its string entries: "type" (OptionType),
    /// "triggeritem" (OptionTriggerItem), "state" (the ActorAI.FightState it forces), "donext"
    /// (whether the next event follows when this one ends) and "continue" (the
    /// OptionContinueJudgment that decides how long it runs).
    /// A trigger event (Events) starts with OnEventTrigger and runs for a time drawn from its
    /// timer range; a number event (Number) fires when a value passes its threshold and runs while
    /// the value allows.
    /// </summary>
    public class ActorAI_Events : Dictionary<string, string>
    {
        public enum OptionTriggerItem
        {
            rotate,
            move,
            daze,
            beattacked,
            elseevent,
            attack,
        }

        public enum OptionType
        {
            trigger,
            number,
        }

        public enum OptionContinueJudgment
        {
            time,
            location,
            value,
        }

        public enum OptionCompare
        {
            less,
            lessequal,
            equal,
            moreequal,
            more,
        }

        private bool forced;
        private bool running;

        // Trigger events: the running time is drawn from timerStart..timerEnd; a negative start
        // means no time limit.
        private float timer;
        private float timerStart;
        private float timerEnd;
        private float timerScale;

        // Number events: fire on compare/threshold; with an end compare they stop when the value
        // passes endThreshold, otherwise when it no longer passes the threshold.
        private OptionCompare compare;
        private float threshold;
        private bool hasEnd;
        private OptionCompare endCompare;
        private float endThreshold;

        private Vector3 moveTo;

        /// <summary>
        /// A trigger event. continueTimer (to continueTimerEnd, weighted by continueTimerScale) is
        /// how long it runs once triggered; left out, it runs until the fight ends.
        /// </summary>
        public void Events(OptionTriggerItem item, bool forced, ActorAI.FightState state, float continueTimer = -1f,
            float continueTimerEnd = -1f, float continueTimerScale = 0.5f, bool donext = false)
        {
            this["type"] = OptionType.trigger.ToString();
            this["triggeritem"] = item.ToString();
            this["state"] = state.ToString();
            this["donext"] = donext.ToString();
            this["continue"] = OptionContinueJudgment.time.ToString();
            this.forced = forced;
            timerStart = continueTimer;
            timerEnd = continueTimerEnd < 0f ? continueTimer : continueTimerEnd;
            timerScale = continueTimerScale;
        }

        /// <summary>
        /// A number event on a Property value: it fires when the value compares true with
        /// threshold, and stops when it compares true with endThreshold (or, without an end
        /// compare, when it no longer passes the threshold).
        /// </summary>
        public void Number(OptionCompare compare, float threshold, bool forced, ActorAI.FightState state)
        {
            this["type"] = OptionType.number.ToString();
            this["triggeritem"] = OptionTriggerItem.elseevent.ToString();
            this["state"] = state.ToString();
            this["donext"] = false.ToString();
            this["continue"] = OptionContinueJudgment.value.ToString();
            this.forced = forced;
            this.compare = compare;
            this.threshold = threshold;
            hasEnd = false;
        }

        public void Number(OptionCompare compare, float threshold, bool forced, ActorAI.FightState state, OptionCompare endCompare, float endThreshold)
        {
            Number(compare, threshold, forced, state);
            hasEnd = true;
            this.endCompare = endCompare;
            this.endThreshold = endThreshold;
        }

        /// <summary>
        /// Starts the event; a trigger event draws its running time here.
        /// </summary>
        public void OnEventTrigger()
        {
            running = true;
            if (timerStart >= 0f)
                timer = PhysicalCalculation.ScaleAssignation(timerStart, timerEnd, timerScale);
        }

        /// <summary>
        /// Whether the trigger took: the event is running.
        /// </summary>
        public bool Trigger()
        {
            return running;
        }

        /// <summary>
        /// Whether the value fires this number event; a value that doesn't stops it.
        /// </summary>
        public bool Trigger(float value)
        {
            running = Compare(value, compare, threshold);
            return running;
        }

        /// <summary>
        /// Whether the event is running.
        /// </summary>
        public bool Continue()
        {
            return running;
        }

        /// <summary>
        /// Whether the event takes over the AI's decisions (and the state it names) while it runs.
        /// </summary>
        public bool Forced()
        {
            return forced;
        }

        public OptionContinueJudgment ContinueJudgment()
        {
            return (OptionContinueJudgment)System.Enum.Parse(typeof(OptionContinueJudgment), this["continue"]);
        }

        /// <summary>
        /// Time left; negative for an event without a time limit.
        /// </summary>
        public float GetTimer()
        {
            return timerStart < 0f ? -1f : timer;
        }

        public void Execute_Timer(float deltaTime)
        {
            if (timerStart < 0f)
                return;
            timer -= deltaTime;
            if (timer <= 0f)
            {
                timer = 0f;
                running = false;
            }
        }

        /// <summary>
        /// A location event runs until the position reaches the point it moves to.
        /// </summary>
        public void Execute(Vector3 position)
        {
            if (PhysicalCalculation.Distance(position, moveTo) <= ActorAI.ToleranceDistance)
                running = false;
        }

        /// <summary>
        /// A value event runs while the value keeps it going.
        /// </summary>
        public void Execute(float value)
        {
            if (hasEnd ? Compare(value, endCompare, endThreshold) : !Compare(value, compare, threshold))
                running = false;
        }

        public void SetMoveTo(Vector3 destination)
        {
            moveTo = destination;
        }

        public Vector3 GetMoveTo()
        {
            return moveTo;
        }

        static bool Compare(float value, OptionCompare compare, float threshold)
        {
            switch (compare)
            {
                case OptionCompare.less: return value < threshold;
                case OptionCompare.lessequal: return value <= threshold;
                case OptionCompare.equal: return value == threshold;
                case OptionCompare.moreequal: return value >= threshold;
                default: return value > threshold;
            }
        }
    }
}
