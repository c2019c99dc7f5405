/*
 * Moves a list of float values from start values toward end values by a fixed step each pass,
 * calls a callback with the current values after each pass, and pauses between passes.
 * StartAnimation saves its arguments in fields. If a callback is given, some value differs and no
 * loop is running, it awaits RunCycle, which reads those fields on every pass. Stop clears the
 * running flag, and a cycle counter lets only the newest loop go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuanoBex.StyleKits
{
    public class HelperAnimation
    {
        private volatile List<float> _startList;
        private volatile List<float> _endList;
        private volatile float _step;
        private volatile int _durationMilliseconds;
        private volatile bool _animationIsRunning;
        private volatile Action<List<float>> _customAnimation;
        private volatile Action<List<float>> _endAnimation;
        private volatile List<float> _currentValue;
        private volatile int _cycle;

        public async Task StartAnimation(List<float> startList, List<float> endList, float step, int durationMilliseconds, Action<List<float>> customAnimation, Action<List<float>> animationEnd = null)
        {
            _startList = startList;
            _endList = endList;
            _step = step;
            _durationMilliseconds = durationMilliseconds;
            _customAnimation = customAnimation;
            _endAnimation = animationEnd;

            var allValuesEqual = true;
            // Indexes the end list by the start list's count, so the end list must be at least as
            // long.
            for (var i = 0; i < _startList.Count; i++) { allValuesEqual = (_startList[i] == _endList[i]) && allValuesEqual; }

            // A call made while a loop runs starts no new loop, but that loop reads the lists,
            // step, duration and callbacks saved above from its next pass on.
            if (_customAnimation != null && !allValuesEqual && !_animationIsRunning)
            {
                _animationIsRunning = true;
                await RunCycle();
            }
        }

        public void Stop()
        {
            // The loop sees this after its current delay and ends without passing the end values
            // or calling the end callback.
            _animationIsRunning = false;
        }

        private async Task RunCycle()
        {
            _currentValue = _startList.ToList();
            // A loop that a later start has replaced ends at its next check, even if it was
            // stopped and started again while it awaited its delay.
            var cycle = ++_cycle;

            while (_animationIsRunning && cycle == _cycle)
            {
                int smallerDuration = _durationMilliseconds;
                var nextStep = false;  // Flag which tells if any of animation value has been
                // changed in cycle (none = animation should be stopped)
                // iterate to smallest duration for all animations
                for (var i = 0; i < _startList.Count; i++)
                {
                    //if there is no animation for current subvalue, continue
                    if (Math.Abs(_startList[i] - _endList[i]) <= _step)
                    {
                        // Values this close to their end are never stepped and reach it only
                        // through the final callback with the end list.
                        continue;
                    }

                    // Gives this value's delay per step so that it arrives in about the full
                    // duration. For example, 300 ms from 0 to 10 with step 1 is 10 steps, so the
                    // delay is 30 ms.
                    var currentDuration = Convert.ToInt32(Math.Round(_durationMilliseconds / Math.Abs((_startList[i] - _endList[i]) / _step)));
                    var isChanged = false;

                    if (smallerDuration > currentDuration) { smallerDuration = currentDuration; }
                    if (_currentValue[i] < _endList[i])
                    {
                        _currentValue[i] += _step;
                        isChanged = _currentValue[i] < _endList[i];
                    }
                    else if (_currentValue[i] > _endList[i])
                    {
                        _currentValue[i] -= _step;
                        isChanged = _currentValue[i] > _endList[i];
                    }
                    // A step that reaches or passes the end snaps to it, and this value counts as
                    // unchanged.
                    if (!isChanged) _currentValue[i] = _endList[i];
                    nextStep |= isChanged;
                }
                if (nextStep)
                {
                    _customAnimation(_currentValue);
                    // Uses the shortest delay of all moving values.
                    await Task.Delay(smallerDuration);
                }
                else
                {
                    _animationIsRunning = false;
                    _customAnimation(_endList);
                    _currentValue = _endList.ToList();
                    _endAnimation?.Invoke(_currentValue);
                }
            }
        }
    }
}
