/*
 * Animates one Plinko ball along a precomputed grid path. SetDataPath stores the outcome and the
 * path, BeginDrop queues every flight segment on the ball's Path up front, and Update advances
 * that path each frame. Each segment is a quadratic Bezier from the ball's current position to a
 * hit point on the next nail; its start, control and end points go into shared fields when the
 * segment's start action fires. Some diagonal hops become two-leg bounces off a neighbouring nail.
 * Winning balls are credited and removed at the last nail, other balls fly off the board, and the
 * model's dropped-balls list tracks every ball in flight.
 */
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using SolreTec.Plinko.Data;
using SolreTec.Plinko.Views.GridObjects;
using UnityEngine;
using UnityEngine.UI;
using static SolreTec.Plinko.Views.GridObjects.PathfinderItem;

namespace SolreTec.Plinko.Views.Balls
{
    public class PlinkoBall : Binder
    {
        [SerializeField] private Transform _ballRotation;
        [SerializeField] private float _minRotation = 5f;
        [SerializeField] private float _maxRotation = 35f;
        /// <summary>
        /// Down options are drawn at random for diagonal and downward hops and for the exit flight,
        /// so the array must not be empty when those run.
        /// </summary>
        [Space]
        [SerializeField] private BallAnimationOptions[] _downAnimationOptions;
        /// <summary>
        /// Drawn at random only for purely horizontal Right or Left hops.
        /// </summary>
        [SerializeField] private BallAnimationOptions[] _sideAnimationOptions;
        /// <summary>
        /// Used for both legs of a double bounce; the random midpoint is sampled again for each
        /// leg.
        /// </summary>
        [SerializeField] private BallAnimationOptions _bounceAnimationOptions;
        [SerializeField] private BallAnimationOptions _startAnimationOptions;
        
        [Space]
        [SerializeField] private Animator _animator;
        [SerializeField] private Image _ballImage;
        [SerializeField] private Sprite _ballNormal;
        [SerializeField] private Sprite _ballGold;
        [SerializeField] private ParticleSystem _goldPS;

        /// <summary>
        /// Holds one duration per queued hop, in queue order, so index i is the hop leaving path
        /// item i. The entry flight and the exit flight are not stored here.
        /// </summary>
        private List<float> durationList = new();
        /// <summary>
        /// Index of the path item whose hop is playing. It is set when that hop's action fires and
        /// is read by ETA.
        /// </summary>
        private int _currentPathPlace;
        [Header("Debug")]
        public DropData DropData { get; private set; }

        /// <summary>
        /// When true, Update returns early, so both path playback and spin pause.
        /// </summary>
        private bool frozen;
        private float _rotationSpeed;

        private PathfinderItem[] _currentBallPath;
        /// <summary>
        /// Bezier points of the active segment. Each segment's start action rewrites them and its
        /// easing callback reads them.
        /// </summary>
        private Vector3 _startPos, _midPoint, _endPos;

        /// <summary>
        /// Remaining hop time is the sum of the durations after the current hop plus the unplayed
        /// fraction of the current one. For example, durations 0.3, 0.3 and 0.4 with place 1 and t
        /// 0.5 give 0.4 + 0.3 × 0.5 = 0.55 s.
        /// </summary>
        public float ETA => durationList.TakeLast(durationList.Count - _currentPathPlace - 1).Sum() +
                             (durationList[_currentPathPlace] * (1f - _currentSegmentT));
        
        protected override void BindOnStart()
        {
            // Re-evaluates freezing whenever the model's free game flag changes.
            AutoBind<bool>("OnIsFreeGameModeChanged", OnFreeGameSwitch);
        }

        private void OnFreeGameSwitch(bool freeGame)
        {
            if (freeGame)
            {
                // In free game mode only free balls keep moving, and a ball with no drop data is
                // frozen as well.
                frozen = DropData == null || !DropData.FreeBall;
                if (gameObject.activeInHierarchy)
                {
                    // The animator parameter is written only while the object is active in the
                    // hierarchy, but the frozen field that Update checks is updated either way.
                    _animator.SetBool("Frozen", frozen);
                }
            }
            else
            {
                frozen = false;
                if (gameObject.activeInHierarchy)
                {
                    _animator.SetBool("Frozen", false);
                }
            }
        }

        /// <summary>
        /// Must be called before BeginDrop, which reads both values. The first path item must be a
        /// nail, and each later item is the target of one hop.
        /// </summary>
        public void SetDataPath(DropData dropData, PathfinderItem[] path)
        {
            DropData = dropData;
            _currentBallPath = path;
        }

        public void BeginDrop(Vector3 startPos, Quaternion startRot, float startRotationSpeed)
        {
            frozen = false;
            _animator.SetBool("Frozen", false);
            // Free balls get the gold sprite and start the gold particle effect.
            if (DropData.FreeBall)
            {
                _ballImage.sprite = _ballGold;
                _goldPS.Play();
            }
            else
            {
                _ballImage.sprite = _ballNormal;
            }
            
            // Registers the ball as in flight. Every add or remove on this list is followed by a
            // Refresh so the model publishes the change.
            GetDroppedBallsList().Add(this);
            Model.Refresh("DroppedBallsList");
            
            _currentPathPlace = 0;
            transform.SetPositionAndRotation(startPos, startRot);
            _rotationSpeed = startRotationSpeed;

            // Drops any segments left over from an earlier drop before new ones are queued, and
            // clears the durations so their indices match path items again.
            Path.StopPath();
            durationList.Clear();
            GridNail firstNail = _currentBallPath[0].GridObject as GridNail;
            
            // The first landing point depends on where the ball heads next: right-bound moves land
            // on the nail's right side, left-bound moves on its left side, and anything else on
            // top.
            Vector3 endPos = firstNail.GetTopHitPos();
            if (_currentBallPath.Length > 1)
            {
                endPos = _currentBallPath[1].Direction switch
                {
                    Directions.Right => firstNail.GetRandomRightHitPos(),
                    Directions.BottomRight => firstNail.GetRandomRightHitPos(),
                    Directions.BottomLeft => firstNail.GetRandomLeftHitPos(),
                    Directions.Left => firstNail.GetRandomLeftHitPos(),
                    _ => firstNail.GetTopHitPos()
                };
            }

            // The control point sits between start and end horizontally at the sampled fraction,
            // and MidpointY above the start. For example, start (0,0), end (2,-3), fraction 0.5
            // and offset 1 give (1,1).
            _midPoint = new Vector3(Mathf.Lerp(startPos.x, endPos.x, _startAnimationOptions.MidpointX_Normalized),
                startPos.y + _startAnimationOptions.MidpointY, 0);

            float startDuration;

            // A first nail in grid row 0 gets the shorter 0.16 s entry flight; lower rows get 0.24
            // s.
            if (_currentBallPath[0].GridPos.y < 1)
                startDuration = 0.16f;
            else
                startDuration = 0.24f;
            
            EasingPath.EasingLinear(Path, startDuration, 0, 1, t =>
            {
                transform.position = QuadraticBezierLerp(startPos, _midPoint, endPos, t);
            });
            // Queues one hop for each consecutive pair of path items, all before playback starts,
            // so every hop's durationList entry exists before its index is read.
            for (int i = 0; i < _currentBallPath.Length - 1; i++)
            {
                QueueNextPart(i);
            }

            var lastInPath = _currentBallPath[^1];

            // Win balls end on the last nail, where the path credits the win, hides the ball and
            // unregisters it. Lose and Bonus balls exit the board instead.
            if (DropData.State == DropData.BallTypes.Win)
            {
                Path.Action(() =>
                {
                    Model.Get<PlinkoGameLogic>("GameLogicInstance").AddWinAmount(DropData.WinAmount);
                    gameObject.SetActive(false);
                    GetDroppedBallsList().Remove(this);
                    Model.Refresh("DroppedBallsList");
                });
            }
            else
            {
                // The ball exits toward bottom right when that neighbour of the last item is of
                // type Out, otherwise toward bottom left.
                PathfinderItem.Directions outDirection =
                    lastInPath.GridObject.Near[PathfinderItem.Directions.BottomRight].Type ==
                    PathfinderItem.Types.Out
                        ? PathfinderItem.Directions.BottomRight
                        : PathfinderItem.Directions.BottomLeft;
                
                SendOut(lastInPath.GridObject, outDirection);
            }
        }

        public void QueueNextPart(int currentPathID)
        {
            // Range(0, 3) returns 0, 1 or 2, so a double bounce is tried two times in three.
            bool doubleBounce = UnityEngine.Random.Range(0, 3) > 0;
            bool nextAfterIsntFinish = _currentBallPath.Length > currentPathID + 2;

            var current = _currentBallPath[currentPathID].GridObject;
            bool hasNearRight = current.Near[Directions.Right].GridObject != null;
            bool hasNearLeft = current.Near[Directions.Left].GridObject != null;

            // A double bounce needs a step after the next one. A bottom-right move with a right
            // neighbour followed by a left-or-down move, or the mirrored left case, is replaced by
            // a bounce off that neighbour.
            if (doubleBounce && nextAfterIsntFinish)
            {
                if ((_currentBallPath[currentPathID + 1].IsBottomRight && hasNearRight &&
                     _currentBallPath[currentPathID + 2].IsLeftOrDown) 
                    || (_currentBallPath[currentPathID + 1].IsBottomLeft && hasNearLeft &&
                    _currentBallPath[currentPathID + 2].IsRightOrDown))
                {
                    AddBouncePart(currentPathID);
                    return;
                }
            }

            GridNail from = current as GridNail;
            GridNail to = _currentBallPath[currentPathID + 1].GridObject as GridNail;
            PathfinderItem.Directions dir = _currentBallPath[currentPathID + 1].Direction;
            
            // Horizontal moves draw from the side options; every other direction draws from the
            // down options.
            BallAnimationOptions srcPart = dir switch
            {
                Directions.Right => _sideAnimationOptions[UnityEngine.Random.Range(0, _sideAnimationOptions.Length)],
                Directions.Left => _sideAnimationOptions[UnityEngine.Random.Range(0, _sideAnimationOptions.Length)],
                _ => _downAnimationOptions[UnityEngine.Random.Range(0, _downAnimationOptions.Length)]
            };
            
            // The duration is jittered by ±10%, so a 0.3 s option plays for 0.27 to 0.33 s.
            durationList.Add(srcPart.Duration * UnityEngine.Random.Range(0.9f, 1.1f));
            
            // Runs when playback reaches this hop, so the start point is the ball's actual
            // position at that moment, not its position at queue time.
            var bouncePath = Path.Action(() =>
            {
                _currentPathPlace = currentPathID;
                from.Hit();
                _startPos = transform.position;

                _endPos = to.GetTopHitPos();
                // The end point on the target nail follows the same rule as the entry flight and
                // depends on the move after this one; the final hop lands on top.
                if (_currentBallPath.Length > currentPathID + 2)
                {
                    _endPos = _currentBallPath[currentPathID + 2].Direction switch
                    {
                        Directions.Right => to.GetRandomRightHitPos(),
                        Directions.BottomRight => to.GetRandomRightHitPos(),
                        Directions.BottomLeft => to.GetRandomLeftHitPos(),
                        Directions.Left => to.GetRandomLeftHitPos(),
                        _ => to.GetTopHitPos()
                    };
                }
                
                _midPoint = new Vector3(Mathf.Lerp(_startPos.x, _endPos.x, srcPart.MidpointX_Normalized),
                    _startPos.y + srcPart.MidpointY, 0);

                // Spin speed is random within the configured range and is negated for any
                // right-bound move.
                _rotationSpeed = UnityEngine.Random.Range(_minRotation, _maxRotation);
                if (dir == Directions.Right || 
                    dir == Directions.BottomRight || 
                    dir == Directions.TopRight)
                {
                    _rotationSpeed *= -1f;
                }
            });
            
            // durationList[currentPathID] is this hop's entry because each QueueNextPart or
            // AddBouncePart call appends exactly one entry, in path order.
            EasingPath.EasingLinear(
                bouncePath,
                durationList[currentPathID],
                0f,
                1f,
                t =>
                {
                    // Records progress through the hop for ETA.
                    _currentSegmentT = t;
                    transform.position = QuadraticBezierLerp(_startPos, _midPoint, _endPos, t);
                });
        }

        /// <summary>
        /// Progress from 0 to 1 through the current hop, written by the easing callbacks and read
        /// by ETA.
        /// </summary>
        private float _currentSegmentT;
        /// <summary>
        /// Replaces one diagonal hop with two legs that share one jittered duration: 55% of it to
        /// the side of the neighbouring nail, then 45% onward to the next path nail. It is only
        /// reached when the next move is bottom-right or bottom-left and the matching neighbour
        /// exists.
        /// </summary>
        public void AddBouncePart(int currentPathID)
        {
            GridNail bounceTarget;
            
            GridNail from = _currentBallPath[currentPathID].GridObject as GridNail;
            GridNail to = _currentBallPath[currentPathID + 1].GridObject as GridNail;
            PathfinderItem.Directions dir = _currentBallPath[currentPathID + 1].Direction;

            // A bottom-right move bounces off the right neighbour, so the first leg ends at that
            // nail's left side; otherwise it ends at the left neighbour's right side.
            if (dir == PathfinderItem.Directions.BottomRight)
            {
                bounceTarget = _currentBallPath[currentPathID].GridObject.Near[Directions.Right].GridObject as GridNail;
            }
            else
            {
                bounceTarget = _currentBallPath[currentPathID].GridObject.Near[Directions.Left].GridObject as GridNail;
            }

            BallAnimationOptions srcPart = _bounceAnimationOptions;
            
            durationList.Add(srcPart.Duration * UnityEngine.Random.Range(0.9f, 1.1f));
            EasingPath.EasingLinear(Path.Action(() =>
                {
                    _currentPathPlace = currentPathID;
                    from.Hit();
                    _startPos = transform.position;

                    if (dir == PathfinderItem.Directions.BottomRight)
                    {
                        _endPos = bounceTarget.GetLeftSideBouncePos();
                    }
                    else
                    {
                        _endPos = bounceTarget.GetRightSideBouncePos();
                    }
                    
                    _midPoint = new Vector3(Mathf.Lerp(_startPos.x, _endPos.x, srcPart.MidpointX_Normalized),
                        _startPos.y + srcPart.MidpointY, 0);

                    _rotationSpeed = UnityEngine.Random.Range(_minRotation, _maxRotation);
                    if (dir == PathfinderItem.Directions.Right ||
                        dir == PathfinderItem.Directions.BottomRight ||
                        dir == PathfinderItem.Directions.TopRight)
                    {
                        _rotationSpeed *= -1f;
                    }
                }),
                durationList[currentPathID] * 0.55f,
                0f,
                1f,
                t =>
                {
                    // Progress is mapped so that ETA stays continuous across the legs: the first
                    // leg covers 0 to 0.55 and the second 0.55 to 1. For example, t 0.5 in leg two
                    // gives 0.775.
                    _currentSegmentT = t * 0.55f;
                    transform.position = QuadraticBezierLerp(_startPos, _midPoint, _endPos, t);
                })
                .Action(() =>
                {
                    // The neighbour is hit when the first leg finishes, and the second leg starts
                    // from wherever the ball is at that moment.
                    bounceTarget.Hit();
                    _startPos = transform.position;

                    _endPos = to.GetTopHitPos();
                    if (_currentBallPath.Length > currentPathID + 2)
                    {
                        _endPos = _currentBallPath[currentPathID + 2].Direction switch
                        {
                            Directions.Right => to.GetRandomRightHitPos(),
                            Directions.BottomRight => to.GetRandomRightHitPos(),
                            Directions.BottomLeft => to.GetRandomLeftHitPos(),
                            Directions.Left => to.GetRandomLeftHitPos(),
                            _ => to.GetTopHitPos()
                        };
                    }
                    
                    _midPoint = new Vector3(Mathf.Lerp(_startPos.x, _endPos.x, srcPart.MidpointX_Normalized),
                        _startPos.y + srcPart.MidpointY, 0);

                    _rotationSpeed = UnityEngine.Random.Range(_minRotation, _maxRotation);
                    if (dir == Directions.Right ||
                        dir == Directions.BottomRight ||
                        dir == Directions.TopRight)
                    {
                        _rotationSpeed *= -1f;
                    }
                    // This extra flip reverses the spin after the bounce, so the second leg spins
                    // opposite to the first.
                    _rotationSpeed *= -1f;
                })
                .EasingLinear(
                durationList[currentPathID] * 0.45f,
                0f,
                1f,
                t =>
                {
                    _currentSegmentT = 0.55f + (t * 0.45f);
                    transform.position = QuadraticBezierLerp(_startPos, _midPoint, _endPos, t);
                });
        }

        /// <summary>
        /// Queues the exit flight. When reached, it unregisters the ball, asks the game logic to
        /// update the lose state and hits the last object, then arcs the ball 3 units sideways and
        /// 50 down over 1.5 to 1.8 s before deactivating it.
        /// </summary>
        public void SendOut(AGridObject from, Directions outDir)
        {
            BallAnimationOptions srcPart =  _downAnimationOptions[UnityEngine.Random.Range(0, _downAnimationOptions.Length)];

            EasingPath.EasingLinear(Path.Action(() =>
            {
                GetDroppedBallsList().Remove(this);
                Model.Refresh("DroppedBallsList");
               
                Model.Get<PlinkoGameLogic>("GameLogicInstance").TrySetNewLoseState();
                
                from.Hit();
                _startPos = transform.position;

                float endX = 3f;
                float endY = 50f;
                // Left-bound directions exit to the left; every other direction exits to the
                // right.
                _endPos = outDir switch
                {
                    Directions.BottomLeft => new Vector3(_startPos.x - endX, _startPos.y - endY, 0),
                    Directions.Left => new Vector3(_startPos.x  - endX, _startPos.y - endY, 0),
                    Directions.TopLeft => new Vector3(_startPos.x - endX, _startPos.y - endY, 0),
                    _ => new Vector3(_startPos.x + endX, _startPos.y - endY, 0),
                };

                _midPoint = new Vector3(Mathf.Lerp(_startPos.x, _endPos.x, srcPart.MidpointX_Normalized),
                    _startPos.y + srcPart.MidpointY, 0);

                _rotationSpeed = UnityEngine.Random.Range(_minRotation, _maxRotation);
                if (outDir == Directions.Right
                    || outDir == Directions.BottomRight
                    || outDir == Directions.TopRight)
                {
                    _rotationSpeed *= -1f;
                }
            }), UnityEngine.Random.Range(1.5f, 1.8f), 0f, 1f, t =>
            {
                transform.position = QuadraticBezierLerp(_startPos, _midPoint, _endPos, t);
            }).Action(() => { gameObject.SetActive(false); });
        }

        protected override void Update()
        {
            // While the game is paused or the ball is frozen, neither path time nor spin advances.
            if (Model.GetBool("IsGamePaused") || frozen)
                return;

            UpdatePaths(Time.deltaTime);
            
            if (_rotationSpeed != 0)
            {
                // Spin is _rotationSpeed × 100 degrees per second, so speed 20 turns 2000° per
                // second, and the sign sets the direction.
                _ballRotation.rotation = Quaternion.Euler(0,0,_ballRotation.eulerAngles.z + (_rotationSpeed * 100) * Time.deltaTime);
            }
        }
        
        /// <summary>
        /// Nested lerps give (1−t)²·start + 2t(1−t)·mid + t²·end. At t 0.5 that is 0.25·start +
        /// 0.5·mid + 0.25·end, so the curve passes through start and end but generally not through
        /// mid.
        /// </summary>
        public Vector3 QuadraticBezierLerp(Vector3 start, Vector3 mid, Vector3 end, float t)
        {
            return Vector3.Lerp(Vector3.Lerp(start, mid, t), Vector3.Lerp(mid, end, t), t);
        }
        
        /// <summary>
        /// Lazily creates the shared list and stores it in the model, so every ball reads and
        /// writes the same list.
        /// </summary>
        private List<PlinkoBall> GetDroppedBallsList()
        {
            List<PlinkoBall> list = Model.Get<List<PlinkoBall>>("DroppedBallsList");
            if (list == null)
            {
                list = new List<PlinkoBall>();
                Model.Set("DroppedBallsList", list);
            }

            return list;
        }
    }
}
