/*
 * Stores an Animator state name, its Animator hash and a duration, and can jump an Animator
 * straight to that state. The two-argument constructor and RecalculateHash both compute the hash
 * from the name.
 */
using System;
using UnityEngine;

namespace SolreTec.Piggy.Tools.Anims
{
    [Serializable]
    public class AnimationStateData
    {
        [SerializeField] private string _animationName;
        public string AnimationName => _animationName;
        
        [SerializeField] private int _hash;
        public int AnimationHash => _hash;
        
        [SerializeField] private float _duration;
        public float Duration => _duration;

        public AnimationStateData() { }
        
        public AnimationStateData(string animationName, float duration)
        {
            _animationName = animationName;
            _hash = Animator.StringToHash(_animationName);
            _duration = duration;
        }
        
        void RecalculateHash()
        {
            _hash = Animator.StringToHash(_animationName);
        }
        
        public void PlayAnimator(Animator animator)
        {
            // Layer -1 lets the Animator use the first layer that holds the state, and normalized
            // time 0 restarts the state from its beginning.
            animator.Play(_hash, -1, 0f);
            // A zero-delta update applies the jump to the pose in this frame rather than at the
            // Animator's next update.
            animator.Update(0f);
        }
    }
}
