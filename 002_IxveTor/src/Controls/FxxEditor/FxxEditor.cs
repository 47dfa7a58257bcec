/*
 * Static helpers that edit an Fxx configuration in place. They grow or shrink the active LED and
 * state counts, set and round per-state durations, reorder LEDs, load presets and build two-point
 * time/level curves for drawing one LED state. The configuration keeps one shared StateTimes array
 * as the duration of each state. Most editing paths end in UpdateStateTimes, which copies those
 * times into the LEDs' State entries so the LEDs share one timeline. SetMode resets the
 * configuration and, for Standard mode, builds a minimal setup before syncing.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using IxveTor.Data.Car.Settings;

namespace IxveTor.Controls.FxxEditor
{
    public class FxxEditor
    {
        public static readonly int Increment = 10;
        /// <summary>
        /// StateMin times ActiveLEDs is the lowest total duration SetMode accepts in Standard mode.
        /// </summary>
        public static readonly int StateMin = 40;
        public static readonly int TotalMax = 16000;

        /// <summary>
        /// Number of curve points CalculatePoints fills for a sequence: two for each of the four
        /// listed sequences, zero for any other value.
        /// </summary>
        public static int GetActivePoints(StateSequence sequence)
        {
            switch (sequence)
            {
                case StateSequence.On:
                case StateSequence.Off:
                case StateSequence.Rise:
                case StateSequence.Fall:
                    return 2;
            }
            return 0;
        }

        /// <summary>
        /// Takes a percentage share of timebase; dividing by 100.0 keeps fractions until the final
        /// cast truncates, e.g. timebase 250 at 30 percent gives 2.5 * 30 = 75, and timebase 7 at
        /// 50 percent gives 3.5, truncated to 3.
        /// </summary>
        private static int GetTime(int timebase, int percentage)
        {
            return (int)((timebase / 100.0) * (double)(percentage));
        }

        /// <summary>
        /// Builds a straight-line curve for one LED state: point 0 at time 0 and point 1 at the
        /// state's Duration, with Y taken from pwm_On or pwm_Off by sequence; e.g. Rise with
        /// Duration 100, pwm_Off 0 and pwm_On 255 gives (0,0) and (100,255).
        /// </summary>
        public static Point[] CalculatePoints(CarData_Settings_FxxConfig_LEDState ledState, int pwm_On, int pwm_Off)
        {
            // The array always has two entries, so a sequence without a case leaves both points at
            // (0,0).
            Point[] points = new Point[2];
            for (int i = 0; i < points.Length; ++i)
            {
                points[i] = new Point();
            }
            // Times and levels are filled in pairs, so index i of each list describes the same
            // point.
            List<int> times = new List<int>(), levels = new List<int>();
            switch (ledState.Sequence)
            {
                case StateSequence.On:
                    {
                        times.Add(0);
                        levels.Add(pwm_On);
                        times.Add(ledState.Duration);
                        levels.Add(pwm_On);
                        break;
                    }
                case StateSequence.Off:
                    {
                        times.Add(0);
                        levels.Add(pwm_Off);
                        times.Add(ledState.Duration);
                        levels.Add(pwm_Off);
                        break;
                    }
                case StateSequence.Rise:
                    {
                        times.Add(0);
                        levels.Add(pwm_Off);
                        times.Add(ledState.Duration);
                        levels.Add(pwm_On);
                        break;
                    }
                case StateSequence.Fall:
                    {
                        times.Add(0);
                        levels.Add(pwm_On);
                        times.Add(ledState.Duration);
                        levels.Add(pwm_Off);
                        break;
                    }
            }
            for (int i = 0; i < times.Count; i++)
            {
                points[i].X = times[i];
                points[i].Y = levels[i];
            }
            return points;
        }

        /// <summary>
        /// FxxMode is assigned after Reset, and only Standard builds content: it makes sure one LED
        /// and one state exist, then raises the total to StateMin per active LED if it falls short;
        /// e.g. one LED with a new state of 100 gives 100 ≥ 40 and nothing changes, while three
        /// LEDs need 120, so SetTotalDuration sets the single state to 120.
        /// </summary>
        public static void SetMode(CarData_Settings_FxxConfig fxxConfig, FxxMode mode)
        {
            fxxConfig.Reset();
            fxxConfig.FxxMode = mode;
            switch (mode)
            {
                default: break;
                case FxxMode.Standard:
                    {
                        if (fxxConfig.ActiveLEDs < 1)
                        {
                            AddLED(fxxConfig);
                        }
                        if (fxxConfig.ActiveStates < 1)
                        {
                            AddState(fxxConfig);
                        }
                        if (GetTotalDuration(fxxConfig) < StateMin * fxxConfig.ActiveLEDs)
                        {
                            SetTotalDuration(fxxConfig, StateMin * fxxConfig.ActiveLEDs);
                        }
                        // Runs even when the total was already long enough, so LED state durations
                        // match StateTimes once Standard mode is set.
                        UpdateStateTimes(fxxConfig);
                        break;
                    }
                case FxxMode.Disabled:
                case FxxMode.CarLight:
                        break;
            }
        }

        /// <summary>
        /// Sums only the first ActiveStates entries of StateTimes; later entries are ignored, and
        /// zero active states give 0.
        /// </summary>
        public static int GetTotalDuration(CarData_Settings_FxxConfig fxxConfig)
        {
            int total = 0;
            for (int i = 0; i < fxxConfig.ActiveStates; ++i)
            {
                total += fxxConfig.StateTimes[i];
            }
            return total;
        }

        public static void RoundStateDurations(CarData_Settings_FxxConfig fxxConfig)
        {
            for (int i = 0; i < fxxConfig.ActiveStates; ++i)
            {
                // A value that is not a multiple of 5 can never divide to an exact .5, so
                // Math.Round's midpoint rule never applies; e.g. 47 becomes 50 and 43 becomes 40,
                // while 45 is kept. This pass can change the total.
                if (fxxConfig.StateTimes[i] % 5 != 0)
                {
                    fxxConfig.StateTimes[i] = (int)Math.Round(fxxConfig.StateTimes[i] / 10.0) * 10;
                }
            }
            // Two neighbouring values that both end in 5 get 5 moved from the second to the first,
            // keeping their sum; e.g. 45, 35, 25 becomes 50, 30, 25, because after the first pair
            // 30 no longer ends in 5 and the second pair is skipped.
            for (int i = 0; i < fxxConfig.ActiveStates - 1; ++i)
            {
                if (fxxConfig.StateTimes[i] % 10 != 0 && fxxConfig.StateTimes[i + 1] % 10 != 0)
                {
                    fxxConfig.StateTimes[i] += 5;
                    fxxConfig.StateTimes[i + 1] -= 5;
                }
            }
        }

        /// <summary>
        /// Splits total evenly with integer division, dropping the remainder: 100 over 3 states
        /// gives 33 each, a total of 99. With no active states the loop body never runs, so no
        /// division happens.
        /// </summary>
        public static void SetTotalDuration(CarData_Settings_FxxConfig fxxConfig, int total)
        {
            for (int i = 0; i < fxxConfig.ActiveStates; ++i)
            {
                fxxConfig.StateTimes[i] = total / fxxConfig.ActiveStates;
            }
            UpdateStateTimes(fxxConfig);
        }

        /// <summary>
        /// Copies each active state's duration into that state of every element of the LED array,
        /// including LEDs past ActiveLEDs; state slots past ActiveStates keep their values.
        /// </summary>
        public static void UpdateStateTimes(CarData_Settings_FxxConfig fxxConfig)
        {
            for (int i = 0; i < fxxConfig.ActiveStates; ++i)
            {
                for (int j = 0; j < fxxConfig.LED.Length; ++j)
                {
                    fxxConfig.LED[j].State[i].Duration = fxxConfig.StateTimes[i];
                }
            }
        }

        /// <summary>
        /// Allows at most 16 states. The new last state gets 100 in StateTimes and is reset for
        /// active LEDs only; LED durations are not synced here, so callers follow with
        /// UpdateStateTimes as SetMode and SetActiveStates do.
        /// </summary>
        public static bool AddState(CarData_Settings_FxxConfig fxxConfig)
        {
            if (fxxConfig.ActiveStates > 15)
            {
                return false;
            }
            fxxConfig.ActiveStates++;
            fxxConfig.StateTimes[fxxConfig.ActiveStates - 1] = 100;
            for(int i=0; i < fxxConfig.ActiveLEDs; ++i)
            {
                fxxConfig.LED[i].State[fxxConfig.ActiveStates - 1].Reset();
            }
            return true;
        }

        /// <summary>
        /// Only lowers the count, down to zero; StateTimes and LED State data for the dropped state
        /// stay in place until AddState overwrites that slot.
        /// </summary>
        public static bool RemoveState(CarData_Settings_FxxConfig fxxConfig)
        {
            if (fxxConfig.ActiveStates < 1)
            {
                return false;
            }
            fxxConfig.ActiveStates--;
            return true;
        }

        /// <summary>
        /// Allows at most 8 LEDs and resets the LED that becomes active.
        /// </summary>
        public static bool AddLED(CarData_Settings_FxxConfig fxxConfig)
        {
            if (fxxConfig.ActiveLEDs > 7)
            {
                return false;
            }
            fxxConfig.ActiveLEDs++;
            fxxConfig.LED[fxxConfig.ActiveLEDs - 1].Reset();
            return true;
        }

        /// <summary>
        /// Only lowers the count, down to zero, keeping the dropped LED's data in the array.
        /// </summary>
        public static bool RemoveLED(CarData_Settings_FxxConfig fxxConfig)
        {
            if (fxxConfig.ActiveLEDs < 1)
            {
                return false;
            }
            fxxConfig.ActiveLEDs--;
            return true;
        }

        /// <summary>
        /// Accepts 1 to 8 LEDs and steps the count one LED at a time, then syncs durations; an
        /// unchanged count returns true without syncing.
        /// </summary>
        public static bool SetActiveLEDs(CarData_Settings_FxxConfig fxxConfig, int leds)
        {
            if (leds < 1 || leds > 8)
            {
                return false;
            }
            if (fxxConfig.ActiveLEDs == leds)
            {
                return true;
            }
            while (fxxConfig.ActiveLEDs < leds)
            {
                AddLED(fxxConfig);
            }
            while (fxxConfig.ActiveLEDs > leds)
            {
                RemoveLED(fxxConfig);
            }
            UpdateStateTimes(fxxConfig);
            return true;
        }

        /// <summary>
        /// Accepts 1 to 16 states; each added state starts at 100, so growing from 1 to 3 states
        /// adds 200 to the total duration.
        /// </summary>
        public static bool SetActiveStates(CarData_Settings_FxxConfig fxxConfig, int states)
        {
            if (states < 1 || states > 16)
            {
                return false;
            }
            if (fxxConfig.ActiveStates == states)
            {
                return true;
            }
            while (fxxConfig.ActiveStates < states)
            {
                AddState(fxxConfig);
            }
            while (fxxConfig.ActiveStates > states)
            {
                RemoveState(fxxConfig);
            }
            UpdateStateTimes(fxxConfig);
            return true;
        }

        /// <summary>
        /// For currentIndex up to targetIndex, the entries after currentIndex shift down one and
        /// the moved LED lands at targetIndex, e.g. moving 1 to 3 gives order 0, 2, 3, 1; moving
        /// down, the entries from targetIndex shift up one, e.g. moving 3 to 1 gives 0, 3, 1, 2.
        /// </summary>
        public static void MoveLED(CarData_Settings_FxxConfig fxxConfig, int currentIndex, int targetIndex)
        {
            // Returns without change when currentIndex is negative or targetIndex is above 7.
            if(currentIndex<0 || targetIndex > 7)
            {
                return;
            }
            // The moved LED is held before the loops overwrite its slot; only the loop for the
            // move's direction runs, and equal indices run neither, putting the LED back in place.
            CarData_Settings_FxxConfig_LED led = fxxConfig.LED[currentIndex];
            for(int i=currentIndex; i<targetIndex; ++i)
            {
                fxxConfig.LED[i] = fxxConfig.LED[i + 1];
            }
            for(int i=currentIndex; i>targetIndex; --i)
            {
                fxxConfig.LED[i] = fxxConfig.LED[i - 1];
            }
            fxxConfig.LED[targetIndex] = led;
        }

        /// <summary>
        /// Loads a preset into one LED and returns the sum of the preset's durations, e.g. 100, 250
        /// and 50 return 400.
        /// </summary>
        public static int LoadLEDPreset(CarData_Settings_FxxConfig fxxConfig, int led, FxxPresetData preset)
        {
            // preset.States must hold at least preset.ActiveStates entries, as both loops index it
            // up to that count.
            if(fxxConfig.ActiveStates != preset.ActiveStates)
            {
                SetActiveStates(fxxConfig, preset.ActiveStates);
            }
            int total = 0;
            for (int i = 0; i < preset.ActiveStates; ++i)
            {
                // The preset's durations replace the shared StateTimes used by every LED.
                fxxConfig.StateTimes[i] = preset.States[i].Duration;
                total += fxxConfig.StateTimes[i];
            }
            fxxConfig.LED[led].PWM_Off = preset.PWM_Off;
            fxxConfig.LED[led].PWM_On = preset.PWM_On;
            // Only the chosen LED gets the new durations here; other LEDs keep their old State
            // durations until UpdateStateTimes runs.
            for (int i=0; i<preset.ActiveStates; ++i)
            {
                fxxConfig.LED[led].State[i].Sequence = preset.States[i].Sequence;
                fxxConfig.LED[led].State[i].Duration = preset.States[i].Duration;
            }
            return total;
        }
    }

    /// <summary>
    /// One preset state: the duration and sequence LoadLEDPreset copies into the LED.
    /// </summary>
    public class FxxPresetData_StateParams
    {
        public int Duration { set; get; }
        public StateSequence Sequence { set; get; }
    }

    /// <summary>
    /// Preset for a single LED; LoadLEDPreset reads its state count, PWM levels and States, not
    /// Name or Description.
    /// </summary>
    public class FxxPresetData
    {
        public string Name {get; set;}
        public string Description {get; set;}
        public int ActiveStates {get;set;}
        public int PWM_Off {get;set;}
        public int PWM_On {get;set;}
        public FxxPresetData_StateParams[] States {get;set;}
    }
}
