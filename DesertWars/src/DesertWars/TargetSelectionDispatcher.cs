/*
 * Spreads the UpdateTargets calls of registered selectors across a 0.066-second window, so each
 * selector runs about once per window instead of all in one frame. Selectors add and remove
 * themselves, and every change resets the step interval to the window divided by the selector
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DesertWars
{
    //Dispatcher, which scatters TargetSelector update over TimePeriodToCheckAll
    public class TargetSelectionDispatcher : MonoBehaviour
    {
        int _index = 0;
        List<TargetSelector> _selectors = new List<TargetSelector>(5);
        const float TimePeriodToCheckAll = 0.066f;

        float _timeToStep = 0;
        float _timeAccumulator;

        public void AddTargetSelector(TargetSelector selector)
        {
            _selectors.Add(selector);
            // For example, three selectors give a step of 0.022 seconds.
            _timeToStep = TimePeriodToCheckAll / _selectors.Count;
        }

        public void RemoveTargetSelector(TargetSelector selector)
        {
            _selectors.Remove(selector);
            // Keeps the round-robin cursor inside the list after a removal; an empty list sets it
            // to -1, which the bounds check in Update skips.
            if (_index >= _selectors.Count)
                _index = _selectors.Count - 1;
            _timeToStep = TimePeriodToCheckAll / _selectors.Count;
        }

        void Update()
        {
            int count = _selectors.Count;
            if (count <= 0)
                return;
            _timeAccumulator += Time.deltaTime;
            int startIndex = _index;
            // Runs one selector per elapsed step to catch up after long frames, but stops after
            // one full lap, so no selector runs twice in a frame; leftover time stays in the
            // accumulator.
            while (_timeAccumulator > _timeToStep)
            {
                _timeAccumulator -= _timeToStep;
                if (_index >= 0 && _index < _selectors.Count)
                    _selectors[_index].UpdateTargets();
                _index = (_index + 1) % count;
                if (_index == startIndex)
                    break;
            }
        }
    }
}
