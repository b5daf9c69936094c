using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;

using PrivaLix.Actor;
using PrivaLix.Sprite;

namespace PrivaLix.Animation
{
    /// <summary>
    /// Plays a keyframe list over time, recording the last keyframe crossed; the length is the time
    /// of the last keyframe.
    /// </summary>
    public class KeyframeSequence<T> : Sequence
    {
        int _currentKeyframeIndex;
        float _currentSeconds;
        float _playbackSpeed;

        // type of looping for sequence
        SequenceLoopType _loopType;

        // immutable keyframes
        KeyframeData<T> _keyframeData;

        public KeyframeSequence(KeyframeData<T> keyframeData)
        {
            _currentKeyframeIndex = 0;
            _currentSeconds = 0.0f;
            _playbackSpeed = 1.0f;
            _playState = SequencePlayState.Stopped;

            SetKeyframeData(keyframeData);
        }

        public int KeyframeCount
        {
            get
            {
                if (_keyframeData == null)
                    return 0;

                return _keyframeData.Count;
            }
        }

        public bool IsLooping
        {
            get
            {
                return _loopType == SequenceLoopType.Loop;
            }
        }

        public float PlaybackSpeed { get { return _playbackSpeed; } }

        public void SetKeyframeData(KeyframeData<T> keyframeData)
        {
            _keyframeData = keyframeData;
            // Loop type is copied from the data here, so a later SetLoopType overrides it only
            // until new data is set.
            _loopType = _keyframeData != null ? _keyframeData.LoopType : SequenceLoopType.None;
        }
        
        public void SetLoopType(SequenceLoopType loopType)
        {
            _loopType = loopType;
        }

        public void SetPlaybackSpeed(float playbackSpeed)
        {
            _playbackSpeed = playbackSpeed;
        }

        /// <summary>
        /// Rewinds without changing play state; a stopped sequence stays stopped.
        /// </summary>
        public void Reset()
        {
            _currentKeyframeIndex = 0;
            _currentSeconds = 0;
        }

        /// <summary>
        /// Goals here:
        /// 
        /// 1) Support looping (crossing end of last frame to the first frame seemlessly)
        /// 2) Support pausing
        /// 3) Support specifying how much time has passed, even if more than a frame has passed
        /// 4) specifying how far we are between two frames
        /// </summary>
        /// <param name="deltaSeconds"></param>
        public override void Tick(float deltaSeconds)
        {
            Tick(deltaSeconds, null);
        }

        public void Tick(float deltaSeconds, List<Keyframe<T>> activatedFrames)
        {
            // verify we have keyframes before we do anything
            if (_keyframeData == null || _keyframeData.Count == 0 || _playState == SequencePlayState.Stopped)
                return;

            // A negative speed makes this negative, so the tick does nothing.
            float remainingDeltaSeconds = deltaSeconds * _playbackSpeed;

            // store off where we started to avoid an infinite loop scenario
            int startingFrame = _currentKeyframeIndex;

            // determine duration based on last keyframe time (doesn't have to be tied to data, can compute as we go... keeping simple and in data. Need to sort)
            float keyframeDuration = _keyframeData.Keyframes[_keyframeData.Count-1].Seconds > 0.0f ? _keyframeData.Keyframes[_keyframeData.Count - 1].Seconds : 1.0f;

            while (remainingDeltaSeconds > 0.0f)
            {
                // Advances at most one full length per pass, so a long delta is broken into
                // several wraps of the loop.
                float deltaSecondsToProcess = remainingDeltaSeconds < keyframeDuration ? remainingDeltaSeconds : keyframeDuration;
                remainingDeltaSeconds -= deltaSecondsToProcess;

                float prevKeyframeSeconds = _currentSeconds % keyframeDuration;
                for (int keyframeTestIndex = startingFrame; ; )
                {
                    float testSeconds = prevKeyframeSeconds + deltaSecondsToProcess;
                    Keyframe<T> currKeyframe = _keyframeData.Keyframes[keyframeTestIndex];

                    // Every keyframe whose time falls in the window is reported to
                    // activatedFrames, so one large tick can activate several frames in order.
                    if (currKeyframe.Seconds >= prevKeyframeSeconds && currKeyframe.Seconds <= testSeconds)
                    {
                        // found the largest frame we've passed, update the current keyframe index
                        _currentKeyframeIndex = keyframeTestIndex;

                        if (activatedFrames != null)
                            activatedFrames.Add(currKeyframe);
                    }
                    else if(currKeyframe.Seconds > testSeconds)
                    {
                        // keyframe found is greater than seconds simulated, so we don't need to check the rest
                        break;
                    }

                    keyframeTestIndex++;
                    if (keyframeTestIndex >= _keyframeData.Count)
                    {
                        if (_loopType == SequenceLoopType.Loop)
                        {
                            // When looping, the test window restarts at 0 with the leftover time,
                            // e.g. length 2, previous 1.5 and delta 1 continue from 0 with 0.5.
                            keyframeTestIndex -= _keyframeData.Count;

                            // set delta seconds to remaining seconds
                            deltaSecondsToProcess = testSeconds % keyframeDuration;
                            prevKeyframeSeconds = 0;
                        }
                        else
                        {
                            // consume the delta and stop
                            remainingDeltaSeconds = 0;

                            // keep the current second at the duration... so that triggers that check if the duration has been passed can be run
                            _currentSeconds = keyframeDuration;

                            Stop();

                            break;
                        }
                    }

                    // Coming back to the starting keyframe ends the scan, so a full wrap visits
                    // each keyframe once.
                    if (keyframeTestIndex == startingFrame)
                        break;
                }

                // update the current seconds based on how much we've processed and where we were.
                if (_playState != SequencePlayState.Stopped)
                    _currentSeconds = prevKeyframeSeconds + deltaSecondsToProcess;
            }
        }

        public T GetCurrentValue()
        {
            if (_keyframeData != null && _currentKeyframeIndex < _keyframeData.Count)
                return _keyframeData.GetCurrentValue(_currentKeyframeIndex, _currentSeconds);

            // Returns default(T) when there is no data or the index is out of range.
            return default(T);
        }
    }
}
