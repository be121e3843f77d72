/*
 * Shows one player's star counter as "current/needed", animates stars flying in from where that
 * player's bets hit, and lights up while that player's wheel spin runs. Bind reads the player's
 * star totals from the model and subscribes to per-player events keyed by Index. Every change goes
 * through UpdateStarsCount, which subtracts the stars still in flight, so the number rises only as
 * each star lands. Fly stars are rented from a pool under _particlesTransform, using the player's
 * own variant when one exists, and are returned when they arrive. Saved stars keep the counter up
 * while a spin is pending, and each finished spin takes one spin's worth back.
 */
using org.ElvoMex.Core;
using System;
using System.Collections.Generic;
using Coffee.UIExtensions;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Tools.Indexing;
using SolreTec.ObjectPool;
using SolreTec.Piggy.Colors;
using SolreTec.Piggy.Tools;
using org.ElvoMex.Tools.Anims.AnimCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace SolreTec.Piggy.Views.Wheel
{
    public class PiggyWheelStarView : AIndexedBinder
    {
        [SerializeField] 
        private Image _backgroundImage;
        [SerializeField] 
        private Sprite _backgroundLightOnSprite;
        [SerializeField] 
        private Sprite _backgroundLightOffSprite;
        
        [SerializeField] 
        private AxAnim _activeAnim;
        
        [Space]
        [SerializeField] 
        private TMP_Text _starsCount;
        [SerializeField] 
        private AxAnim _pulseAnim;
        
        [Space]
        [SerializeField] 
        private RectTransform _glowParticlesContainer;
        [SerializeField] 
        private PlayerColorUIParticlesCollection _glowParticlesCollections;

        [Space] 
        [SerializeField] 
        private RectTransform _particlesTransform;
        [SerializeField] 
        private PiggyParticlesFlyView _flyStarPrefabDefault;
        [SerializeField] 
        private PlayerColorUIParticlesCollection _flyStarCollections;

        /// <summary>
        /// The last star total from the model; a repeated identical value is ignored.
        /// </summary>
        private int _lastStarsCount;
        
        private const float FLY_STAR_TIME = 0.9f;
        private const float STAR_X_POS_MIN_DELTA = -105f;
        private const float STAR_X_POS_MAX_DELTA = -10f;
        private const float STAR_Y_POS_MIN_DELTA = -75f;
        private const float STAR_Y_POS_MAX_DELTA = 15f;

        private PiggyParticlesFlyView _flyStarPrefab;
        /// <summary>
        /// The indexed components under this view, gathered once and given this view's Index.
        /// </summary>
        private readonly List<IIndexed> _indexedChildren = new List<IIndexed>();
        /// <summary>
        /// Stars that are rented and still flying; each one is subtracted from the displayed count
        /// until it lands.
        /// </summary>
        private readonly List<PiggyParticlesFlyView> _flyStars = new List<PiggyParticlesFlyView>();
        private ParticleSystemController _glowParticles;
        private PoolObjectList<PiggyParticlesFlyView, PiggyParticlesFlyView> _flyStarPool;
        /// <summary>
        /// The number of stars needed for one spin; it is 10 until Bind reads the model.
        /// </summary>
        private int _starsCountForSpin = 10;
        private int _starsOffset;
        /// <summary>
        /// Stars added for each pending spin request, so the counter does not drop before the spin.
        /// It is cleared in Bind and reduced by one spin's worth when a spin ends.
        /// </summary>
        private int _savedStarsForWheelSpin;

        public PiggyWheelStarView()
        {
            AddAwake(AwakeThis);
        }

        private void AwakeThis()
        {
            // Holds the default prefab until SetupFlyStar picks a per-player variant during Bind.
            _flyStarPrefab = _flyStarPrefabDefault;
            
            _flyStarPool = new PoolObjectList<PiggyParticlesFlyView, PiggyParticlesFlyView>(_particlesTransform,
                view => view);
        }

        protected override void BindOnStart()
        {
            base.BindOnStart();
            
            // Spin start and end are shared events that carry a player index, bound once at start
            // rather than per Index; the handlers filter by Index.
            Model.EventManager.Bind<int>("OnWheelSpinStart", OnWheelSpinStart);
            Model.EventManager.Bind<int>("OnWheelSpinEnd", OnWheelSpinEnd);
        }

        protected override void Bind()
        {
            base.Bind();

            // Children are gathered once but receive the index on every Bind, so a changed Index
            // reaches them too.
            TryGetIndexedChildren();
            SetIndexForChildren(Index);
            
            Model.EventManager.Bind<int>("OnStarsForSpinChanged", OnStarsForSpinChanged);
            _starsCountForSpin = Model.GetInt("StarsForSpin");

            Model.EventManager.Bind<int>(CommonUtils.Event(Index, "StarsChanged"), OnStarsChanged);
            _lastStarsCount = Model.GetInt(CommonUtils.Field(Index, "Stars"));

            Model.EventManager.Bind<int>(CommonUtils.Event(Index, "StarsOffsetChanged"), OnStarsOffsetChanged);
            _starsOffset = Model.GetInt(CommonUtils.Field(Index, "StarsOffset"), 0);
            
            UpdateStarsCount();
            
            Model.EventManager.Bind<MwPiggyBetPlace>(CommonUtils.Event(Index, "FlyStarEvent"), FlyStarForPlayer);
            Model.EventManager.Bind(CommonUtils.Event(Index, "SaveStarsForWheelSpin"), SaveStarsForWheelSpin);

            SetupFlyStar();
            SetupGlowParticles();
            TurnActiveOff();

            _savedStarsForWheelSpin = 0;
        }
        
        private void SetupFlyStar()
        {
            var playerFlyStar = _flyStarCollections.GetParticle(Index);
            // Falls back to the default prefab when the collection has no particle for this Index.
            if (playerFlyStar)
            {
                _flyStarPrefab = playerFlyStar.GetComponent<PiggyParticlesFlyView>();    
            }
            else
            {
                _flyStarPrefab = _flyStarPrefabDefault;
            }
        }
        
        private void SetupGlowParticles()
        {
            // Destroys the previous instance, so rebinding does not leave two glow systems.
            if (_glowParticles)
            {
                Destroy(_glowParticles.gameObject);
            }
            
            var glowParticles = _glowParticlesCollections.GetParticle(Index);
            if (glowParticles)
            {
                // Instantiates a copy under the container and keeps it cleared and stopped until
                // TurnActiveOn plays it.
                _glowParticles = Instantiate(glowParticles.GetComponent<ParticleSystemController>(), _glowParticlesContainer);
                _glowParticles.transform.localPosition = Vector3.zero;
                _glowParticles.Clear();
                _glowParticles.Stop();
            }
        }

        protected override void Unbind()
        {
            base.Unbind();
            
            Model.EventManager.UnBind<int>("OnStarsForSpinChanged", OnStarsForSpinChanged);
            Model.EventManager.UnBind<int>(CommonUtils.Event(Index, "StarsChanged"), OnStarsChanged);
            Model.EventManager.UnBind<int>(CommonUtils.Event(Index, "StarsOffsetChanged"), OnStarsOffsetChanged);
            Model.EventManager.UnBind<MwPiggyBetPlace>(CommonUtils.Event(Index, "FlyStarEvent"), FlyStarForPlayer);
            Model.EventManager.UnBind(CommonUtils.Event(Index, "SaveStarsForWheelSpin"), SaveStarsForWheelSpin);
        }

        private void TryGetIndexedChildren()
        {
            if (_indexedChildren.Count > 0)
            {
                return;
            }
            
            _indexedChildren.AddRange(GetComponentsInChildren<IIndexed>(true));
            // GetComponentsInChildren also returns this object's own components, so removing this
            // view stops SetIndexForChildren from assigning to itself.
            _indexedChildren.Remove(this);
        }

        private void SetIndexForChildren(int index)
        {
            foreach (var child in _indexedChildren)
            {
                child.Index = index;
            }
        }

        private void OnStarsForSpinChanged(int starsCountForSpin)
        {
            _starsCountForSpin = starsCountForSpin;
            UpdateStarsCount();
        }

        private void OnStarsChanged(int starsCount)
        {
            if (_lastStarsCount == starsCount)
            {
                return;
            }

            _lastStarsCount = starsCount;
            UpdateStarsCount();
        }

        private void FlyStarForPlayer(MwPiggyBetPlace betPlace)
        {
            // With no hit point there is nothing to fly from, so only the counter is refreshed.
            var hitImpactTransform = Model.Get<RectTransform>(CommonUtils.Field(Index, "HitImpactTransform"));
            if (hitImpactTransform == null)
            {
                UpdateStarsCount();
                return;
            }
            
            // The start point is the hit position in _particlesTransform's local space, jittered
            // by -105..-10 in X and -75..15 in Y so that consecutive stars do not stack.
            var startStarPos = _particlesTransform.InverseTransformPoint(hitImpactTransform.position);
            var fromLocalPos = new Vector3(startStarPos.x + Random.Range(STAR_X_POS_MIN_DELTA, STAR_X_POS_MAX_DELTA),
                                           startStarPos.y + Random.Range(STAR_Y_POS_MIN_DELTA, STAR_Y_POS_MAX_DELTA),
                                           startStarPos.z);

            var nextStar = _flyStarPool.Rent(_flyStarPrefab, _particlesTransform);
            nextStar.transform.localPosition = fromLocalPos;
            nextStar.ResetGraphics();
            // Adding the star before UpdateStarsCount keeps it out of the displayed number until
            // it lands.
            _flyStars.Add(nextStar);
            UpdateStarsCount();

            // Flies to this view's world position. On arrival the star goes back to the pool,
            // leaves the in-flight list so it counts again, and triggers a pulse.
            nextStar.CollectAnimated(transform.position, FLY_STAR_TIME, () =>
            {
                _flyStarPool.Return(_flyStarPrefab, nextStar);

                _flyStars.Remove(nextStar);
                UpdateStarsCount();
                PulseAnim();

                // A bet with a bonus win requests the wheel spin only after its star has landed.
                if (betPlace.BonusWin > 0L)
                {
                    Model.EventManager.Invoke("ShowWheelSpinForBet", betPlace);
                }
                
            });
        }

        private void UpdateStarsCount()
        {
            // For example, 12 stars in the model, 2 flying, 10 saved and an offset of -3 give 12 -
            // 2 + 10 - 3 = 17, shown as "17/10". A negative result is clamped to 0.
            var nextStarCount = Math.Max(_lastStarsCount - _flyStars.Count + _savedStarsForWheelSpin + _starsOffset, 0);
            _starsCount.text = $"{nextStarCount}/{_starsCountForSpin}";
        }
        
        private void PulseAnim()
        {
            _pulseAnim.Play();
        }

        public void TurnActiveOn()
        {
            _backgroundImage.sprite = _backgroundLightOnSprite;
            _activeAnim.Play();
            
            if (_glowParticles)
            {
                _glowParticles.Play();
            }
        }
        
        public void TurnActiveOff()
        {
            _backgroundImage.sprite = _backgroundLightOffSprite;
            _activeAnim.Stop();
            
            if (_glowParticles)
            {
                _glowParticles.Stop();
            }
        }

        private void SaveStarsForWheelSpin()
        {
            // Each call adds one spin's worth of stars.
            _savedStarsForWheelSpin += _starsCountForSpin;
            UpdateStarsCount();
        }

        private void OnStarsOffsetChanged(int starsOffset)
        {
            if (_starsOffset == starsOffset)
            {
                return;
            }

            _starsOffset = starsOffset;
            UpdateStarsCount();
        }
        
        private void OnWheelSpinStart(int playerIndex)
        {
            // Spin events reach every star view, and only the matching player reacts.
            if (playerIndex != Index)
            {
                return;
            }
            
            TurnActiveOn();
        }
        
        public void OnWheelSpinEnd(int playerIndex)
        {
            if (playerIndex != Index)
            {
                return;
            }
            
            TurnActiveOff();
            
            // Removes one spin's worth of saved stars, clamped at zero; for example, 10 saved and
            // 10 per spin leaves 0.
            _savedStarsForWheelSpin = Math.Max(0, _savedStarsForWheelSpin - _starsCountForSpin);
            UpdateStarsCount();
        }
    }
}
