/*
 * Queues Animator states and actions on one private CPath and advances it each frame by delta time
 * times SpeedRate. Play and PlaySequence add an action per state that jumps the Animator to it,
 * and a wait when the state's duration is positive. Calls chain, so states play in the order
 * added. Stop, ResetStopAction and ResetThis all act on this same path, and ResetThis also clears
 * the queued steps.
 */
using System;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec.Piggy.Tools.Anims
{
    public class AxUnityAnimator : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        public float SpeedRate { get; set; } = 1f;
        public bool IsPathPlaying => Path?.IsPlaying ?? false;
        /// <summary>
        /// This reads layer 0 only.
        /// </summary>
        public int CurrentAnimationHash => _animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
        
        
        private void Update()
        {
            // SpeedRate scales every queued wait. For example, 2 halves a 1 s wait to 0.5 s, and 0
            // freezes the queue.
            Path.DoUpdate(Time.deltaTime * SpeedRate);
        }

        private void PlayAnim(AnimationStateData animation)
        {
            animation.PlayAnimator(_animator);
        }
        
        void InsertAnimToPath(AnimationStateData animation)
        {
            Path.Action(() =>
            {
                PlayAnim(animation);
            });

            // A zero or negative duration adds no wait, so the next queued step is not delayed.
            if (animation.Duration > 0)
                Path.Wait(animation.Duration);
        }

        public void Stop()
        {
            Path.StopPath();
        }
        
        public AxUnityAnimator Play(AnimationStateData animation)
        {
            InsertAnimToPath(animation);
            return this;
        }

        public AxUnityAnimator PlaySequence(params AnimationStateData[] animations)
        {
            if (animations == null)
                return this;

            foreach (var animation in animations)
            {
                InsertAnimToPath(animation);
            }
            
            return this;
        }

        public AxUnityAnimator InsertActionToPath(Action action)
        {
            Path.Action(action);
            return this;
        }
        
        public AxUnityAnimator InsertActionOnStop(Action action, bool onlyOnStopPath = false)
        {
            Path.Stop(action, onlyOnStopPath);
            return this;
        }

        public void ResetStopAction()
        {
            Path.Stop(null, true);
        }
        
        public void ResetThis()
        {
            Path.Clear();
            Path.Stop(null, true);
        }

        private readonly CPath Path = new CPath();
    }
}
