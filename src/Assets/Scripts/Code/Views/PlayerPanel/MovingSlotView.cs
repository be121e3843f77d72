/*
 * Scrolls a looping strip of slot sectors. A progress value in [0,1) is one full turn.
 * UpdateProgress wraps any progress into that range, splits it into a whole start sector and a
 * fractional offset, moves the container by the offset and reassigns sprites from the start
 * sector. StartMoving runs a quad ease-in over three turns and then hands over to CycleMoving,
 * which loops a linear one-turn ease. StopMoving(int) replaces either one with a quad ease-out
 * that lands on the chosen sector. Every step starts from _lastProgress, so a new motion continues
 * from the current position.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SolreTec.Piggy.Views.PlayerPanel
{
    public class MovingSlotView : MonoBehaviourPath
    {
        public const float ACCELERATION_TIME_PER_SECTOR = .1f;
        public const float ACCELERATION_DELTA = 3f;

        public const float FULL_CIRCLE_TIME_PER_SECTOR = .06f;
        public const float FULL_CIRCLE_DELTA = 1f;
        
        public const float STOP_TIME_PER_SECTOR = .17f;

        /// <summary>
        /// Offset, in local units, that one sector advance moves the container, so at a fraction of
        /// 1 the next sector has scrolled fully into view.
        /// </summary>
        private const float SLOT_MOVE_MAX_Y_DELTA = -70f;
        
        [SerializeField] private RectTransform _slotsMoveContainer;
        [SerializeField] private MovingSlotSectorContainer[] _slotSectorContainers;
        [SerializeField] private Sprite[] _slotSectors;
        [Space]
        [SerializeField, Range(0f, 1f)] private float _slotProgress;

        private float _lastProgress = 0f;

        /// <summary>
        /// With 10 sectors, acceleration takes 10 * 3 * 0.1 = 3 s and one looping turn takes 10 * 1
        /// * 0.06 = 0.6 s.
        /// </summary>
        public float AccelerationTime => _slotSectors.Length * ACCELERATION_DELTA * ACCELERATION_TIME_PER_SECTOR;
        public float FullCircleTime => _slotSectors.Length * FULL_CIRCLE_DELTA * FULL_CIRCLE_TIME_PER_SECTOR;

        private float OneViewProgressDelta => 1f / _slotSectors.Length;

        public void SetRandomProgress()
        {
            UpdateProgress(Random.Range(0, _slotSectors.Length) / (float)_slotSectors.Length);
        }

        private void UpdateProgress(float nextProgress)
        {
            float realProgress;
            if (nextProgress > 1f)
            {
                // A value above 1 wraps around, so 3.25 becomes 0.25. Exactly 1 is kept, and the
                // sector modulo below wraps it to sector 0.
                realProgress = nextProgress % 1f;
            }
            else if (nextProgress < 0f)
            {
                // A negative value wraps from the top: -0.25 gives 0.25 and then 1 - 0.25 = 0.75,
                // and -1.25 gives 2 - 1.25 = 0.75.
                realProgress = -nextProgress;
                realProgress = Mathf.Ceil(realProgress) - realProgress;
            }
            else
            {
                realProgress = nextProgress;
            }
            _lastProgress = realProgress;

            // Progress is converted into sector units. With 10 sectors, 0.37 gives 3.7, which is
            // an offset of 0.7 (y = -49) and a start sector of 3.
            realProgress /= OneViewProgressDelta;
            float progress = realProgress % 1;
            int startSectorIndex = Mathf.RoundToInt(realProgress - progress);

            SetSlotsMoveProgress(progress);
            SetSlotsImages(startSectorIndex);
        }

        private void SetSlotsMoveProgress(float progress)
        {
            _slotsMoveContainer.localPosition = new Vector3(0, progress * SLOT_MOVE_MAX_Y_DELTA, 0);
        }

        private void SetSlotsImages(int startIndex)
        {
            int containersCount = _slotSectorContainers.Length;
            int imagesCount = _slotSectors.Length;
            
            for (int i = 0; i < containersCount; i++)
            {
                // The modulo wraps cells past the last sector back to the first. startIndex is
                // never negative, because the wrapped progress is not negative.
                _slotSectorContainers[i].SetSlotImage(_slotSectors[(i + startIndex) % imagesCount]);
            }
        }

        public void StartMoving()
        {
            float from = _lastProgress;
            float to = from + ACCELERATION_DELTA;

            Path.StopPath();
            EasingPath.EasingQuadEaseIn(Path, AccelerationTime, from, to, UpdateProgress).Action(CycleMoving);
        }

        private void CycleMoving()
        {
            float from = _lastProgress;
            float to = from + FULL_CIRCLE_DELTA;
            
            Path.StopPath();
            // Each loop repeats the same from/to pair. Because to is one full turn past from, it
            // maps to the same strip position, so the repeats join seamlessly.
            Path.Loop = true;
            EasingPath.EasingLinear(Path, FullCircleTime, from, to, UpdateProgress);
        }

        /// <summary>
        /// Returns real stop time
        /// </summary>
        public float StopMoving(int endSectorIndex)
        {
            float from = _lastProgress;
            float to = OneViewProgressDelta * endSectorIndex;
            // The stop always travels at least half a turn. With 10 sectors, from = 0.9 and end
            // sector 2, target 0.2 becomes 1.2 and then 2.2, which is a delta of 1.3 and a stop
            // time of 1.3 / 0.1 * 0.17 = 2.21 s. Targets above 1 are wrapped by UpdateProgress.
            while (from + 0.5f > to)
            {
                to += 1f;
            }
            float deltaProgress = to - from;
            float stopTime = GetStopTime(deltaProgress);
            
            Path.StopPath();
            EasingPath.EasingQuadEaseOut(Path, stopTime, from, to, UpdateProgress);

            return stopTime;
        }

        public float GetStopTime(float deltaProgress)
        {
            // The duration is proportional to the sectors travelled, at 0.17 s each.
            return deltaProgress / OneViewProgressDelta * STOP_TIME_PER_SECTOR;
        }

        public void StopMoving()
        {
            Path.StopPath();
        }
    }
}
