/*
 * Moves the camera along x, and in one mode along y, to follow the player within world-space
 * limits set by zone transforms. Start sizes the camera, works out the limits and thresholds once,
 * and then subscribes a set of UniRx streams, one group per Mode. Each stream polls the player's
 * position every frame and checks _Mode and IsDisable on every emission. ForcedMove mode instead
 * scrolls the camera at a fixed rate in FixedUpdate. ForceMove tweens to a target using the same
 * limits, so Start must have run before it is called.
 */
namespace LansaNo.App.Action
{
    using KoganeUnityLib;
    using System;
    using UnityEngine;
    using LansaNo.App.Manager;
    using LansaNo.Core;
    using UniRx;
    using UniRx.Triggers;
    using LansaNo.Utility;

    public class CameraFollow : MonoBehaviour
    {
        /// <summary>
        /// Scroll direction for ForcedMove mode.
        /// </summary>
        [SerializeField, HideInInspector] 
        Force _Force = Force.Right;
        /// <summary>
        /// Per-fixed-step distance times 1000, so 20 means 0.02 world units per FixedUpdate.
        /// </summary>
        [SerializeField, HideInInspector] 
        float _ForceSpeed;
        [SerializeField]
        protected Transform _Player;
        [SerializeField]
        Transform _ZoneLeft;
        /// <summary>
        /// Only the x positions of the zone transforms are read; they bound where the camera centre
        /// may go.
        /// </summary>
        [SerializeField]
        Transform _ZoneRight;
        /// <summary>
        /// Marks the back wall used when _Back is set in BothDir mode.
        /// </summary>
        [SerializeField]
        Transform _ZoneBack;
        /// <summary>
        /// In BothDir with _FollowingY this transform is kept under the view and moved with the
        /// camera's x.
        /// </summary>
        [SerializeField]
        Transform _Dead;
        [SerializeField]
        Mode _Mode = Mode.Default;
        [SerializeField, HideInInspector]
        bool _FollowingY;
        /// <summary>
        /// Player y band: inside it the camera stays at its start height, and outside it the camera
        /// shifts by the excess.
        /// </summary>
        [SerializeField, HideInInspector] 
        float _MaxY;
        [SerializeField, HideInInspector] 
        float _MinY;
        /// <summary>
        /// Below this player y the vertical streams stop updating, so the camera keeps its last
        /// height.
        /// </summary>
        [SerializeField, HideInInspector] 
        float _DeadY;
        [SerializeField, HideInInspector] 
        bool _Back;
        /// <summary>
        /// Camera x whose left view edge sits 1 unit right of the back wall.
        /// </summary>
        float _BackPosX;
        /// <summary>
        /// Player x past which following starts; set in Start, except in Static and ForcedMove
        /// modes where it is not assigned.
        /// </summary>
        protected float _DefaultPosX;
        float _DefaultPosY;
        float _MinX;
        float _MaxX;

        public bool IsDynamic => _Mode != Mode.Static;
        /// <summary>
        /// Set true to pause every follow stream and the ForcedMove scroll.
        /// </summary>
        public bool IsDisable { get; set; }
        /// <summary>
        /// Freezes only the vertical following.
        /// </summary>
        public bool IsDead { get; set; }

        enum Force { Right, Left, }

        enum Mode
        {
            Default,
            Back,
            Static,
            Left,
            BothDir,
            ForcedMove,
        }

        void Awake()
        { 
            // Only the object is hidden; its position is still read in Start.
            _ZoneBack.gameObject.SetActive(false);
        }

        void Start()
        {
            // Max with 1 means this can only enlarge the view, never shrink it.
            GetComponent<Camera>().orthographicSize *= Mathf.Max(ScreenUtility.ScalingAspect2(), 1f);
            // Aspect times orthographic size is half the visible width in world units, e.g.
            // 1920/1080 * 5 ≈ 8.89.
            float screenCorrectionValue = (float)Screen.width / Screen.height * UnityEngine.Camera.main.orthographicSize;
            // Offsetting by half a width puts the left view edge at world x 0, when this is the
            // main camera.
            if (_Mode != Mode.Static && _Mode != Mode.ForcedMove)
            {
                _DefaultPosX = screenCorrectionValue;
                transform.SetPositionX(_DefaultPosX);
            }
            Camera.main.ViewportToWorldPoint(Vector2.zero);
            // World x of the view's right edge, read after the move above.
            float viewPosX = Camera.main.ViewportToWorldPoint(Vector2.one).x;
            // With the left zone at -2 and a half width of 8.89, _MinX = -2 + 8.89 + 1 = 7.89.
            _MinX = _ZoneLeft.position.x + _DefaultPosX + 1.0f;
            _MaxX = _ZoneRight.position.x - _DefaultPosX;
            _DefaultPosY = transform.position.y;
            float minDefaultPosX = 0.0f;
            float maxDefaultPosX = 0.0f;
            if (_Mode == Mode.Default)
            {
                // If the view already reaches 0.5 past the right zone, the camera waits until the
                // player passes the right edge before following.
                if (viewPosX >= _ZoneRight.position.x + 0.5f)
                {
                    _DefaultPosX = viewPosX;
                }
            }
            else if (_Mode == Mode.Back)
            {
                // Back mode follows right only past maxDefaultPosX and left only below
                // minDefaultPosX; these locals are captured by the lambdas below.
                if (viewPosX >= _ZoneRight.position.x + 0.5f)
                {
                    maxDefaultPosX = viewPosX;
                }
                else
                {
                    maxDefaultPosX = _DefaultPosX;
                }
                // Uses two half widths left of origin when that still reaches the left zone,
                // otherwise one.
                if ((-_DefaultPosX * 2.0f) <= _ZoneLeft.position.x - 0.5f)
                {
                    minDefaultPosX = -_DefaultPosX * 2.0f;
                }
                else
                {
                    minDefaultPosX = -_DefaultPosX;
                }                    
            }
            else if (_Mode == Mode.BothDir)
            {
                _DefaultPosX = _MinX;
                transform.SetPositionX(_DefaultPosX);
                if (_FollowingY)
                {
                    // Places the fall zone 1 unit below the view's bottom edge.
                    _Dead.SetPositionY(Camera.main.ViewportToWorldPoint(Vector2.zero).y - 1.0f);
                }
                if (_Back)
                {
                    _BackPosX = _ZoneBack.position.x + screenCorrectionValue + 1.0f;
                    // Keeps the left threshold no further left than 0.5 inside the left zone.
                    if ((_ZoneBack.position.x + 1.0f - (screenCorrectionValue * 2.0f)) <= _ZoneLeft.position.x - 0.5f)
                    {
                        minDefaultPosX = _ZoneLeft.position.x - 0.5f;
                    }
                    else
                    {
                        minDefaultPosX = _ZoneBack.position.x + 1.0f - screenCorrectionValue;
                    }
                }
            }
            // ObserveEveryValueChanged polls every frame and emits only on change.
            var defaultObservable = _Player.ObserveEveryValueChanged(x => x.position.x)
                .Where(_ => _Mode == Mode.Default)
                .Where(_ => IsDisable == false);

            // Right of the threshold, the camera tracks the player's x, capped at _MaxX.
            defaultObservable
                .Where(x => x > _DefaultPosX)
                .Subscribe(x => transform.SetPositionX(Mathf.Min(x, _MaxX)));

            // At or left of the threshold, the camera is pinned at _MinX.
            defaultObservable
                .Where(x => x <= _DefaultPosX)
                .Subscribe(x => transform.SetPositionX(_MinX));

            var backObservable = _Player.ObserveEveryValueChanged(x => x.position.x)
                .Where(_ => _Mode == Mode.Back)
                .Where(_ => IsDisable == false);

            // When the player crosses x 0 leftwards, the camera snaps to the mirrored start
            // position.
            backObservable
                .Where(x => x < 0f)
                .Where(_ => transform.position.x >= 0f)
                .Subscribe(x => transform.SetPositionX(-_DefaultPosX));
            
            // When the player crosses back rightwards, the camera snaps to the start position.
            backObservable
                .Where(x => x >= 0f)
                .Where(_ => transform.position.x < 0f)
                .Subscribe(x => transform.SetPositionX(_DefaultPosX));
            
            backObservable
                .Where(x => x > maxDefaultPosX)
                .Subscribe(x => transform.SetPositionX(Mathf.Min(x, _MaxX)));

            backObservable
                .Where(x => x < minDefaultPosX)
                .Subscribe(x => transform.SetPositionX(Mathf.Max(x, _MinX)));

            // Left mode only ever follows leftwards, floored at _MinX.
            _Player.ObserveEveryValueChanged(x => x.position.x)
                .Where(_ => _Mode == Mode.Left)
                .Where(_ => IsDisable == false)
                .Where(x => x < _DefaultPosX)
                .Subscribe(x => transform.SetPositionX(Mathf.Max(x, _MinX)));

            // BothDir without a back wall behaves like Default mode.
            var nobackObservable = _Player.ObserveEveryValueChanged(x => x.position.x)
                .Where(_ => _Back == false)
                .Where(_ => _Mode == Mode.BothDir)
                .Where(_ => IsDisable == false);

            nobackObservable
                .Where(x => x > _DefaultPosX)
                .Subscribe(x => transform.SetPositionX(Mathf.Min(x, _MaxX)));

            nobackObservable
                .Where(x => x <= _DefaultPosX)
                .Subscribe(x => transform.SetPositionX(_MinX));

            // With a back wall, player x falls into four ranges: beyond _BackPosX the camera
            // tracks, between the wall+1 and _BackPosX it holds at _BackPosX, between
            // minDefaultPosX and the wall+1 it holds with its right edge on the wall+1, and below
            // minDefaultPosX it tracks leftwards.
            var backdirObservable = _Player.ObserveEveryValueChanged(x => x.position.x)
                .Where(_ => _Back == true)
                .Where(_ => _Mode == Mode.BothDir)
                .Where(_ => IsDisable == false); 

            backdirObservable
                .Where(x => x > _BackPosX)
                .Subscribe(x => transform.SetPositionX(Mathf.Min(x, _MaxX)));
                 
            backdirObservable
                .Where(x => x <= _BackPosX)
                .Where(x => x > _ZoneBack.position.x + 1.0f)
                .Subscribe(x => transform.SetPositionX(_BackPosX));

            backdirObservable
                .Where(x => x <= _ZoneBack.position.x + 1.0f)
                .Where(x => x >= minDefaultPosX)
                .Subscribe(x => transform.SetPositionX(_ZoneBack.position.x + 1.0f - screenCorrectionValue));

            backdirObservable
                .Where(x => x < minDefaultPosX)
                .Subscribe(x => transform.SetPositionX(Mathf.Max(x, _MinX)));

            // 落下zone
            this.ObserveEveryValueChanged(x => x.transform.position.x)
                .Where(_ => _Mode == Mode.BothDir)
                .Where(_ => _FollowingY)
                .Where(_ => IsDisable == false)
                .Subscribe(x => _Dead.SetPositionX(x));

            // Inside the band, the camera returns to its start height.
            _Player.ObserveEveryValueChanged(x => x.position.y)
                .Where(_ => _Mode == Mode.BothDir)
                .Where(_ => _FollowingY)
                .Where(_ => IsDead == false)
                .Where(_ => IsDisable == false)
                .Where(x => x < _MaxY)
                .Where(x => x > _MinY)
                .Subscribe(x => transform.SetPositionY(_DefaultPosY));

            // Above the band it rises by the excess: with _MaxY 3 and the player at 5, y =
            // _DefaultPosY + 2.
            _Player.ObserveEveryValueChanged(x => x.position.y)
                .Where(_ => _Mode == Mode.BothDir)
                .Where(_ => _FollowingY)
                .Where(_ => IsDead == false)
                .Where(_ => IsDisable == false)
                .Where(x => x >= _MaxY)
                .Subscribe(x => transform.SetPositionY(_DefaultPosY + (x - _MaxY)));

            // Below the band it drops by the shortfall, down to _DeadY; below that, nothing
            // updates.
            _Player.ObserveEveryValueChanged(x => x.position.y)
                .Where(_ => _Mode == Mode.BothDir)
                .Where(_ => _FollowingY)
                .Where(_ => IsDead == false)
                .Where(_ => IsDisable == false)
                .Where(x => x <= _MinY)
                .Where(x => x >= _DeadY)
                .Subscribe(x => transform.SetPositionY(_DefaultPosY + (x - _MinY)));


            Action<GameObject> createZone = (obj) => 
            {
                // カメラが移動できる範囲指定のためのあたり判定を作る
                obj.layer = LayerMask.NameToLayer("vsPlayer");
                // A 1×100 collider acts as a wall one unit wide and tall enough to cover any
                // height.
                obj.AddComponent<BoxCollider2D>().size = new Vector2(1f, 100f);
                obj.SetParent(this);
                if (obj.name == "Right")
                {
                    // After SetParent, the local x is set just outside the view edge: half a width
                    // plus 0.5.
                    obj.transform.SetLocalPositionX(screenCorrectionValue + 0.5f);
                }
                else if (obj.name == "Left")
                {
                    obj.transform.SetLocalPositionX(-screenCorrectionValue - 0.5f);
                }
            };

            if (_Mode == Mode.ForcedMove)
            {
                var right = new GameObject("Right");
                var left = new GameObject("Left");
                createZone(right);
                createZone(left);
                // The walls ride with the camera, so the camera centre range shrinks by half a
                // width on each side.
                _MaxX -= screenCorrectionValue;
                _MinX += screenCorrectionValue;
            }

            this.FixedUpdateAsObservable()
                .Where(_ => _Mode == Mode.ForcedMove)
                .Where(_ => IsDisable == false)
                .Subscribe(_ => 
            {
                var pos = transform.position;
                if (_Force == Force.Right)
                {
                    // pos is a copy, so the += only feeds the clamp; the step does not scale with
                    // the fixed timestep length.
                    transform.SetPositionX(Mathf.Min(pos.x += (_ForceSpeed / 1000.0f), _MaxX));
                }
                else if (_Force == Force.Left)
                {
                    transform.SetPositionX(Mathf.Max(pos.x -= (_ForceSpeed / 1000.0f), _MinX));
                }
            });
        }
   
        /// <summary>
        /// Restores x to the follow threshold and keeps y and z; ignores IsDisable.
        /// </summary>
        public void SetDefaultPos()
        {
            var pos = transform.position;
            pos.x = _DefaultPosX;
            transform.position = pos;
        }
        
        /// <summary>　指定位置へ移動する </summary> 
        public void ForceMove(Vector2 targetPos, float sec)
        {
            // Starts from the main camera's position, so any axis not set below keeps that value.
            var pos = Camera.main.transform.position;
            if (targetPos.x > _MaxX)
            {
                pos.x = Mathf.Min(targetPos.x, _MaxX);
            }
            else if (targetPos.x < _MinX)
            {
                pos.x = Mathf.Max(targetPos.x, _MinX);
            }
            else
            {
                pos.x = targetPos.x;
            }

            // Mirrors the vertical follow rules; a target below _DeadY keeps the current y.
            if (_Mode == Mode.BothDir && _FollowingY)
            {
                if (targetPos.y < _MaxY && targetPos.y > _MinY)
                {
                    pos.y = _DefaultPosY;
                }
                if (targetPos.y >= _MaxY)
                {
                    pos.y = _DefaultPosY + (targetPos.y - _MaxY);
                }
                if (targetPos.y <= _MinY && targetPos.y >= _DeadY)
                {
                    pos.y = _DefaultPosY + (targetPos.y - _MinY);
                }
            }

            // Static cameras never tween. The follow streams keep running during the tween unless
            // IsDisable is set.
            if (IsDynamic)
            {
                LeanTween.move(gameObject, pos, sec).setEaseLinear();
            }
        }
    }
}
