/*
 * Controls the player character as a small state machine. Each Init method puts its own handler
 * into _Update or _UpdateFixed, and Start wires those delegates to Unity's Update and FixedUpdate
 * streams, so changing state only means swapping delegates through SetAction. Collision, trigger
 * and particle streams set the grounded flag and send tagged contacts to the death, clear,
 * mushroom, machine and hidden-block handlers. Death and clear are published through subjects that
 * are created when first requested. Sprites live in static fields, so every instance shares them,
 * and they are reloaded only when the selected shop entry changes.
 */
using DG.Tweening;
using KoganeUnityLib;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using LansaNo.App.Action.Event;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Core;
using LansaNo.Data;
using LansaNo.Utility;

namespace LansaNo.App.Action.Player
{
    /// <summary>
    /// プレイヤー.
    /// </summary>
    public class Player : MonoBehaviour
    {
        // ----------------------------------------------------
        // SerializeField.

        /// <summary> スプライト. </summary>
        [SerializeField]
        private SpriteRenderer _SpriteRenderer;

        /// <summary> リジッド. </summary>
        [SerializeField]
        private Rigidbody2D _Rigid;

        /// <summary> コリジョン. </summary>
        [SerializeField]
        private Collider2D _Coll;

        /// <summary> 煙エフェクト. </summary>
        [SerializeField]
        private ParticleSystem _EffectSmoke;

        // ----------------------------------------------------

        /// <summary> Action. </summary>
        private UnityAction _Update = Utility.Utility.Nothing;

        /// <summary> Action. </summary>
        private UnityAction _UpdateFixed = Utility.Utility.Nothing;

        /// <summary> Action. </summary>
        private UnityAction _FinishedAction = Utility.Utility.Nothing;

        /// <summary> Action. </summary>
        private UnityAction _DeadAction = Utility.Utility.Nothing;

        /// <summary> Action. </summary>
        private UnityAction _Revive = Utility.Utility.Nothing;

        /// <summary> カメラフォロー. </summary>
        private CameraFollow _CameraFollow;

        /// <summary> レイヤー. </summary>
        private int _Layer;

        /// <summary> ソートレイヤー. </summary>
        private string _SortingLayer;

        /// <summary> オーダーインレイヤー. </summary>
        private int _OrderInLayer;

        /// <summary> 右を向いているか </summary>
        private bool _IsFacingRight = true;

        /// <summary> 無敵フラグ. </summary>
        private bool _IsInvincible;

        /// <summary> 待機スプライト. </summary>
        private static Sprite _IdleSprite;

        /// <summary> 死亡スプライト. </summary>
        private static Sprite _DeadSprite;

        // ----------------------------------------------------

        /// <summary> クリアエフェクトPrefab. </summary>
        [SerializeField]
        private GameObject _PrefabEffectClear;

        /// <summary> クリアフラグ. </summary>
        private bool _IsClear;

        /// <summary> クリア通知. </summary>
        private Subject<Unit> _StreamClear;

        // ----------------------------------------------------

        /// <summary>ジャンプ力</summary>
        private const float JumpPower = 800f;

        /// <summary>死亡時の落下時の板ポジ</summary>
        private const float FallY = 3f;

        /// <summary> 死亡エフェクトPrefab. </summary>
        [SerializeField]
        private GameObject _PrefabEffectDead;

        /// <summary> 死亡通知. </summary>
        private Subject<Unit> _StreamDead;

        /// <summary> 死亡フラグ. </summary>
        private bool _IsDead;

        /// <summary> 死亡演出アニメーション. </summary>
        private Sequence _DeadTween;

        // ----------------------------------------------------

        /// <summary> 載り物. </summary>
        private Transform _Machine;

        /// <summary> 乗りフラグ. </summary>
        private bool _IsRiding;

        // ----------------------------------------------------

        /// <summary> 歩く速さ. </summary>
        private const float Speed = 4.5f;

        private const float OpeningPosY = 20f;

        /// <summary> 走る速さ. </summary>
        private float _Move = 0.0f;

        /// <summary> 地面を捉えているか. </summary>
        private bool _IsGrounded;

        /// <summary> ジャンプフラグ. </summary>
        private bool _IsJump;

        /// <summary> ランフラグ. </summary>
        private bool _IsRun;

        /// <summary> ムーブフラグ. </summary>
        private bool _IsMove;

        /// <summary>  ランアニメーション. </summary>
        private Tween _RunTween;

        /// <summary> The move state's observers, disposed when the move state starts again. </summary>
        private readonly CompositeDisposable _MoveStreams = new CompositeDisposable();

        // ----------------------------------------------------

        /// <summary>ワープ</summary>
        private const float WarpOffset = 1.5f;

        /// <summary>ターゲット</summary>
        private Transform _Target;

        /// <summary>元のソートレイヤ</summary>
        private string _SortingName;

        /// <summary>元のソースオーダー</summary>
        private int _SortingOrder;

        /// <summary>指定したソートレイヤ</summary>
        private string _ReqSortingName;

        /// <summary>指定したソートオーダー</summary>
        private int _ReqSortingOrder;

        /// <summary>土管開始</summary>
        private PipeDir _PipeFrom;

        /// <summary>土管終了</summary>
        private PipeDir _PipeTo;

        /// <summary>土管遷移まで</summary>
        private float _Delay;

        /// <summary>土管移動中アクション</summary>
        private List<GameObject> _MiddleAct;

        /// <summary>土管移動後アクション</summary>
        private List<GameObject> _CompleteAct;

        /// <summary>
        /// Shared by every Player instance; the move state's observers switch between these and the
        /// idle sprite as grounding and running change.
        /// </summary>
        private static Sprite _JumpSprite = null;
        /// <summary>
        /// Holds exactly two run frames. The run animation alternates between index 0 and index 1,
        /// and Start copies the shop entry's run sprites into it by position, so that entry may
        /// supply at most two.
        /// </summary>
        private static Sprite[] _RunSprite = new Sprite[2];
        /// <summary>
        /// Starts at -1, so the first Start loads sprites for any non-negative selected index.
        /// Later instances skip the reload while the selection is unchanged.
        /// </summary>
        private static int _SetIndex = -1;
        private static bool _IsComplete = true;

        private void Awake()
        {
        }

        private void Start()
        {
            // Expects at least one shop entry to have IsSet; its Index is used as a cache key and
            // as a position in the shop data's Order list.
            int index = SaveManager.Instance.Game.Shop.Find(x => x.IsSet).Index;
            if (_SetIndex != index)
            {
                _SetIndex = index;
                // The saved shop index and the position in Order must refer to the same item, or
                // the wrong sprites are loaded.
                DataShop.Data data = Singleton<DataManager>.Instance._DataShop.Order[index];
                _IdleSprite = data.IdleSprite;
                _DeadSprite = data.DeadSprite;
                _JumpSprite = data.JumpSprite;
                data.RunSprite.ForEach((x, i) => _RunSprite[i] = x);
            }

            _SpriteRenderer.sprite = _IdleSprite;
            _CameraFollow = Camera.main.GetComponent<CameraFollow>();
            // The original sorting layer, sorting order and physics layer are captured here, so
            // that leaving a Hide trigger can restore them after the hidden-block override.
            _SortingLayer = _SpriteRenderer.sortingLayerName;
            _OrderInLayer = _SpriteRenderer.sortingOrder;
            _Layer = gameObject.layer;
            // The player starts in the move state. SetAction first runs the empty finish action
            // and then InitMove.
            SetAction(InitMove);

            // Each frame calls whatever the current state placed in _Update. Assigning Nothing
            // therefore halts per-frame logic without unsubscribing.
            this.UpdateAsObservable()
                .Subscribe(_ => _Update());

            this.FixedUpdateAsObservable()
                .Subscribe(_ => _UpdateFixed());

            // 地面に接地した時.
            this.OnCollisionEnter2DAsObservable()
                .Where(collision => CheckTag(collision))
                .Where(collision => CheckDir(collision))
                .Subscribe(_ => _IsGrounded = true);

            // A lasting contact grounds the player again only while not rising. On the frame a
            // jump starts, velocity.y is positive, so this stream cannot undo the _IsGrounded =
            // false that Move set.
            this.OnCollisionStay2DAsObservable()
                .Where(collision => CheckTag(collision))
                .Where(collision => CheckDir(collision))
                .Where(_ => _Rigid.velocity.y <= 0.0f)
                .Subscribe(_ => _IsGrounded = true);

            // 地面から離れた時.
            this.OnCollisionExit2DAsObservable()
                .Subscribe(_ => _IsGrounded = false);

            // イベント.
            var trigger = this.OnTriggerEnter2DAsObservable()
                .Where(_ => !_IsClear);

            // 死亡判定.
            trigger
                .Where(collision => collision.CompareTag("Dead"))
                .Subscribe(_ => SetActionDead());

            // ゴール判定.
            trigger
                .Where(collision => collision.CompareTag("Goal"))
                .Subscribe(_ => SetAction(InitClear));

            // 隠れブロック.
            trigger
                .Where(collision => collision.CompareTag("Hide"))
                .Subscribe(x =>
                {
                    // Inside a Hide block the player moves to the Hidden layer and draws one order
                    // below the first SpriteRenderer found on the block or its children, so the
                    // block's sprite covers it.
                    gameObject.layer = LayerMask.NameToLayer("Hidden");
                    var sprite = x.GetComponentInChildren<SpriteRenderer>();
                    _SpriteRenderer.sortingLayerName = sprite.sortingLayerName;
                    _SpriteRenderer.sortingOrder = sprite.sortingOrder - 1;
                });

            // きのこ.
            trigger
                .Where(collision => collision.CompareTag("Mushroom"))
                .Subscribe(_ => SetAction(InitMushroom));

            // 乗り物.
            trigger
                .Where(collision => collision.CompareTag("Machine"))
                .Subscribe(collision =>
                {
                    // The machine is stored before SetAction because InitMachine parents the
                    // player to this transform, and the death action reads it later.
                    _Machine = collision.transform;
                    SetAction(InitMachine);
                });

            //隠れブロック.
            this.OnTriggerExit2DAsObservable()
                .Where(collision => collision.CompareTag("Hide"))
                .Subscribe(_ =>
                {
                    // Restores the physics layer, sorting layer and order captured in Start,
                    // whatever Hide block was entered. This exit stream is not filtered by
                    // _IsClear.
                    _Coll.enabled = true;
                    gameObject.layer = _Layer;
                    _SpriteRenderer.sortingLayerName = _SortingLayer;
                    _SpriteRenderer.sortingOrder = _OrderInLayer;
                });

            // Holds the per-frame subscription that carries the player along with a vehicle. A new
            // vehicle contact disposes the old one, so only one subscription is active at a time.
            IDisposable disposableVehicle = null;

            // 乗り物.
            this.OnCollisionEnter2DAsObservable()
                .Where(collision => collision.gameObject.CompareTag("Vehicle"))
                .Subscribe(collision =>
                {
                    // The vehicle's Rigidbody2D is looked up once per contact. The frame filter
                    // below reads the first contact normal that was captured at contact time.
                    var rigid = collision.transform.GetComponent<Rigidbody2D>();
                    disposableVehicle?.Dispose();
                    disposableVehicle = this.UpdateAsObservable()
                            .Where(_ => (collision.contacts[0].normal.y > 0.5f))
                            .Subscribe(_ =>
                            {
                                // The vehicle's x velocity is added to the player's. Its y
                                // velocity replaces the player's only when both move the same way
                                // and the vehicle is faster. Example: player y -1, vehicle y -3
                                // gives -3; player y 2, vehicle y -3 leaves 2; player y -4,
                                // vehicle y -3 leaves -4.
                                var velocity = _Rigid.velocity;
                                velocity.x += rigid.velocity.x;
                                if (velocity.y * rigid.velocity.y >= 0.0f
                                    && Mathf.Abs(velocity.y) < Mathf.Abs(rigid.velocity.y))
                                {
                                    velocity.y = rigid.velocity.y;
                                }
                                _Rigid.velocity = velocity;
                            });
                });

            // Leaving any Vehicle-tagged collider ends the carrying subscription.
            this.OnCollisionExit2DAsObservable()
                .Where(collision => collision.gameObject.CompareTag("Vehicle"))
                .Subscribe(_ => disposableVehicle?.Dispose());

            // Particles tagged Dead kill the player just as Dead triggers do.
            this.OnParticleCollisionAsObservable()
                .Where(other => other.CompareTag("Dead"))
                .Subscribe(_ => SetActionDead());
        }

        /// <summary>
        /// 行動設定.
        /// </summary>
        public void SetAction(UnityAction act)
        {
            // The previous state's finish hook runs before the new state's Init. It is then reset
            // to Nothing, so it runs at most once.
            _FinishedAction?.Invoke();
            _FinishedAction = Utility.Utility.Nothing;

            // act is one of the Init methods. It installs the new state's update delegate and sets
            // up that state.
            act();
        }

        /// <summary>
        /// 行動設定.
        /// </summary>
        public void SetActionDead()
        {
            // The camera's dead flag is set before InitDead runs its own checks. It stays true
            // even when InitDead returns early because the player is invincible, has cleared or is
            // already dead.
            _CameraFollow.IsDead = true;
            SetAction(InitDead);
        }

        /// <summary>
        /// タグ確認.
        /// </summary>
        private bool CheckTag(Collision2D collision)
        {
            // Only these three tags count as standable surfaces. The Vehicle tag additionally
            // triggers the velocity carry in Start.
            return collision.gameObject.CompareTag("Ground")
                || collision.gameObject.CompareTag("Gimmick")
                || collision.gameObject.CompareTag("Vehicle");
        }

        /// <summary>
        /// 衝突位置の確認.
        /// </summary>
        private bool CheckDir(Collision2D collision)
        {
            // Returns true as soon as any contact normal has y above 0.5, meaning the normal is
            // tilted less than 60 degrees from straight up. Side and ceiling contacts therefore do
            // not ground the player.
            var result = false;
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                if (collision.contacts[i].normal.y > 0.5f)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 止める.
        /// </summary>
        public void StartDisableAction()
        {
            // Input-driven movement stops and the body is frozen in place. _UpdateFixed and the
            // collision and trigger streams stay active.
            _Update = Utility.Utility.Nothing;
            _Rigid.bodyType = RigidbodyType2D.Static;
            _SpriteRenderer.flipX = false;
        }

        /// <summary>
        /// 無敵設定.
        /// </summary>
        public void SetInvincible(bool isInvincible)
        {
            // While set, InitDead returns at once, so Dead triggers and particles have no effect.
            _IsInvincible = isInvincible;
        }

        /// <summary>
        /// The death behaviour is switched to the machine version before the return to the move
        /// state. Animations are then killed and _IsRiding is set, which blocks Flip and makes the
        /// move observers ignore changes.
        /// </summary>
        public void StartMachineAction()
        {
            SetDeadActionForMachine();
            SetAction(InitMove);

            // アニメーションストップ.
            _RunTween?.Kill();
            _DeadTween?.Kill();

            _IsRiding = true;
        }

        /// <summary>
        /// 幽霊の行動設定.
        /// </summary>
        public void StartGhostAction()
        {
            // Returns to the move state and stops both tweens. Flip then turns the sprite around
            // unless the player is riding.
            SetAction(InitMove);

            // アニメーションストップ.
            _RunTween?.Kill();
            _DeadTween?.Kill();

            Flip();
        }

        /// <summary>
        /// クリア開始.
        /// </summary>
        private void InitClear()
        {
            // Clearing is ignored after death and happens only once. _IsClear also makes the
            // trigger streams in Start ignore every later tag.
            if (_IsDead)
            {
                return;
            }

            if (_IsClear)
            {
                return;
            }

            _Update = UpdateClear;
            _IsClear = true;
            // The tag is replaced, so comparisons that look for this object's previous tag stop
            // matching it.
            gameObject.tag = "Untagged";

            // アニメーションストップ.
            _RunTween?.Kill();
            _SpriteRenderer.sprite = _IdleSprite;

            // 移動を止める.
            _Rigid.velocity = Vector2.zero;

            // ステートクリア.
            _StreamClear?.OnNext(Unit.Default);

            // The null-conditional skips the clear UI when no UIManager instance exists.
            UIManager.Instance?.ShowGameClear(this);

            // 0.3秒待ってから土台に固定する
            Observable.ReturnUnit()
                .Delay(TimeSpan.FromSeconds(0.3f))
                .Subscribe(_ => _Rigid.bodyType = RigidbodyType2D.Static);

            // The clear effect is spawned as a child of the player at its local origin, so it
            // follows the player.
            Instantiate(_PrefabEffectClear, transform).transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// クリア中更新.
        /// </summary>
        private void UpdateClear()
        {
        }

        /// <summary>
        /// クリア通知を取得.
        /// </summary>
        public IObservable<Unit> OnClear()
        {
            // The subject is created on the first request. If OnClear is never called, InitClear's
            // notification reaches no one.
            return _StreamClear ?? (_StreamClear = new Subject<Unit>());
        }

        /// <summary>
        /// 死亡開始.
        /// </summary>
        private void InitDead()
        {
            // The checks run in this order: invincibility, then clear, then an earlier death. Any
            // of them ends the call without changing anything.
            if (_IsInvincible)
            {
                return;
            }

            if (_IsClear)
            {
                return;
            }

            // OnCollisionで2回死亡判定される時があるので
            if (_IsDead)
            {
                return;
            }

            _IsDead = true;

            // ランアニメーション削除.
            _RunTween?.Kill();

            // 死亡スプライトに変更.
            _SpriteRenderer.sprite = _DeadSprite;

            //死亡時アニメーション.
            const float RiseSec = 0.2f;
            // One loop lasts 0.7s: 0.2s stretching to scale 1.03 by 1.1 while rising 0.08, then
            // 0.5s back to scale 1 while dropping 0.08. The relative moves cancel out, and the
            // loop repeats until Revive kills it.
            const float FallSec = 0.5f;

            _DeadTween = DOTween.Sequence()
                .Append(_SpriteRenderer.transform.DOScale(new Vector2(1.03f, 1.1f), RiseSec))
                .Join(_SpriteRenderer.transform.DOLocalMoveY(0.08f, RiseSec).SetRelative())
                .Append(_SpriteRenderer.transform.DOScale(new Vector2(1.0f, 1.0f), FallSec))
                .Join(_SpriteRenderer.transform.DOLocalMoveY(-0.08f, FallSec).SetRelative())
                .SetLoops(-1)
                .SetEase(Ease.OutCubic);

            // 死亡時以外の接触判定を取らないように.
            _Update = Utility.Utility.Nothing;
            // UpdateDeadJump is empty. It is replaced by Nothing below when the player dies at or
            // below FallY.
            _UpdateFixed = UpdateDeadJump;

            // 死亡エフェクト.
            var effect = Instantiate(_PrefabEffectDead, transform);
            effect.transform.localPosition = Vector3.zero;

            // The constraints are saved before being overwritten, so the revive closure can put
            // them back.
            var constraints = _Rigid.constraints;

            // Freezing X keeps the death bounce purely vertical.
            _Rigid.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
            // Above FallY (3) the velocity is cleared and an upward force of 800 is applied with
            // gravityScale 5. At or below it no force is applied, and the body keeps its current
            // vertical velocity.
            if (_Rigid.position.y > FallY)
            {
                _Rigid.velocity = Vector2.zero;
                _Rigid.AddForce(new Vector2(0, JumpPower));
                _Rigid.gravityScale = 5f;
            }
            else
            {
                _UpdateFixed = Utility.Utility.Nothing;
            }

            // あたり判定なくす.
            var tag = gameObject.tag;
            // The original tag is saved in a local that the revive closure captures. Replacing it
            // means checks against that tag no longer match during death.
            gameObject.tag = "Untagged";

            // 死亡時に実行結果ストリームに通知.
            _DeadAction?.Invoke();
            // Runs after _DeadAction, which is Nothing unless SetDeadActionForMachine has replaced
            // it.
            UIManager.Instance?.ShowGameOver(this);

            // 死亡時ステートに通知.
            _StreamDead?.OnNext(Unit.Default);

            // 復活.
            _Revive = () =>
            {
                // Revive undoes the death: it stops the wobble, clears the dead flags of the
                // player and the camera, restores the tag and constraints, returns to moving with
                // gravityScale 3, and removes the effect.
                _DeadTween?.Kill();
                _IsDead = false;
                _CameraFollow.IsDead = false;

                gameObject.tag = tag;
                // tag and constraints are the values captured when this death began, not the
                // values current at revive time.
                _Rigid.constraints = constraints;
                // InitMove is called directly rather than through SetAction, so no finish hook
                // runs. The new move observers subscribe while _IsDead is still false.
                InitMove();
                _IsClear = false;
                // gravityScale becomes 3 regardless of its value before death.
                _Rigid.gravityScale = 3f;

                Destroy(effect);
            };
        }

        /// <summary>
        /// 落下中（吹っ飛び）更新.
        /// </summary>
        private void UpdateDeadJump()
        {
        }

        /// <summary>
        /// 落下中更新.
        /// </summary>
        private void UpdateDeadDown()
        {
        }

        /// <summary>
        /// 復活.
        /// </summary>
        public void Revive()
        {
            // Does nothing before the first death. The closure stays assigned after use, so
            // calling Revive again repeats it.
            _Revive?.Invoke();
        }

        /// <summary>
        /// 死亡通知を取得.
        /// </summary>
        public IObservable<Unit> OnDead()
        {
            // Created on first request, like the clear subject. Subscribers added before death
            // receive one notification per death.
            return _StreamDead ?? (_StreamDead = new Subject<Unit>());
        }

        /// <summary>
        /// のる.
        /// </summary>
        private void InitMachine()
        {
            // The player's sprite is hidden and the player is made a child of the machine.
            // localPosition zero then snaps it to the machine's origin.
            _Update = UpdateMachine;
            _IsRiding = true;
            _SpriteRenderer.enabled = false;
            transform.SetParent(_Machine, true);
            _Rigid.velocity = Vector2.zero;
            transform.localPosition = Vector2.zero;
            // Requires an object tagged Stage that carries a Stage component. Control stays
            // disabled until FinishedMachine turns it back on.
            GameObject.FindWithTag("Stage").GetComponent<Stage>().IsDisableControl = true;
            SetDeadActionForMachine();
        }

        /// <summary>
        /// のる更新.
        /// </summary>
        private void UpdateMachine()
        {
        }

        /// <summary>
        /// のる終了.
        /// </summary>
        private void FinishedMachine()
        {
            // _IsRiding is cleared before SetAction, so Flip and the move observers work again.
            // The player is unparented with its world position kept.
            _IsRiding = false;
            SetAction(InitMove);
            _SpriteRenderer.enabled = true;
            transform.SetParent(null, true);
            GameObject.FindWithTag("Stage").GetComponent<Stage>().IsDisableControl = false;
        }

        /// <summary>
        /// 死亡時の行動を乗り物用に変える
        /// </summary>
        private void SetDeadActionForMachine()
        {
            // On death with a machine, the machine's sprite is hidden, its Crash child is shown,
            // its Plate child is hidden, the player's effect under it is hidden and the machine
            // body is made static. The Crash and Plate children must exist. The reference is then
            // cleared, so a later death takes the else branch, which hides the player's sprite and
            // freezes its body.
            _DeadAction = () =>
            {
                if (_Machine != null)
                {
                    _Machine.GetComponent<SpriteRenderer>().enabled = false;                    
                    _Machine.Find("Crash").gameObject.SetActive(true);
                    _Machine.Find("Plate").gameObject.SetActive(false);
                    _Machine.Find("Player/EffectDead")?.gameObject.SetActive(false);
                    _Machine.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                    _Machine = null;
                }
                else
                {
                    _SpriteRenderer.enabled = false;
                    _Rigid.bodyType = RigidbodyType2D.Static;
                }
            };
        }

        /// <summary>
        /// のるキャンセル.
        /// </summary>
        public void GetoffMachine()
        {
            // The public entry point for leaving a machine; it runs the same steps as the normal
            // end of riding.
            FinishedMachine();
        }

        /// <summary>
        /// 動き開始.
        /// </summary>
        private void InitMove()
        {
            // Disposing the previous move observers means each entry into the move state leaves
            // exactly one set of the three observers.
            _Update = UpdateMove;
            _MoveStreams.Clear();

            // frame alternates between 0 and 1 every 0.1s of unscaled time, flipping between the two
            // run frames.
            var frame = 0;
            // Shows frame 0 immediately, then starts an endless 0.1s unscaled-time tween kept in
            // _RunTween. Every caller kills the old _RunTween first, so only one run animation
            // exists.
            System.Action run = () =>
            {
                frame = 0;
                _SpriteRenderer.sprite = _RunSprite[frame];
                _RunTween = DOVirtual.DelayedCall(0.1f, () =>
                {
                    frame = frame < 1 ? ++frame : 0;
                    _SpriteRenderer.sprite = _RunSprite[frame];
                }, true).SetLoops(-1);
            };

            // 接地中
            this.ObserveEveryValueChanged(x => x._IsGrounded)
                .Where(_ => !_IsDead)
                .Where(_ => !_IsClear)
                .Where(_ => !_IsRiding)
                .RepeatUntilDestroy(this)
                .Subscribe(x =>
                {
                    // ObserveEveryValueChanged also emits the current value on subscribe, so the
                    // sprite matches the present grounding as soon as the state starts. Landing
                    // shows idle unless the run flag is set; leaving the ground shows the jump
                    // sprite.
                    _RunTween?.Kill();

                    // 接地した時は
                    if (x)
                    {
                        if (!_IsRun)
                        {
                            _IsMove = false;
                            _SpriteRenderer.sprite = _IdleSprite;
                        }
                        else
                        {
                            run();
                        }
                    }
                    // 空気中の時.
                    else
                    {
                        _SpriteRenderer.sprite = _JumpSprite;
                    }
                }).AddTo(_MoveStreams);

            // ランフラグ切り替え
            this.ObserveEveryValueChanged(x => x._IsRun)
                .Where(_ => !_IsDead)
                .Where(_ => !_IsClear)
                .Where(_ => !_IsRiding)
                .RepeatUntilDestroy(this)
                .Subscribe(x =>
                {
                    // Starting to run restarts the two-frame animation. Stopping clears _IsMove
                    // and shows the idle sprite.
                    _RunTween?.Kill();

                    // 移動してる時は
                    if (x)
                    {
                        run();
                    }
                    // 移動してない時は
                    else
                    {
                        _IsMove = false;
                        _SpriteRenderer.sprite = _IdleSprite;
                    }
                }).AddTo(_MoveStreams);

            // ムーブフラグ切り替え
            this.ObserveEveryValueChanged(x => x._IsMove)
                .Where(_ => !_IsDead)
                .Where(_ => !_IsClear)
                .Where(_ => _IsMove)
                .Where(_ => !_IsRiding)
                .RepeatUntilDestroy(this)
                .Subscribe(x =>
                {
                    // 空中の時は
                    if (!_IsGrounded)
                    {
                        // Only changes to true pass the filter. When movement starts in the air,
                        // the jump sprite replaces whatever was shown.
                        _SpriteRenderer.sprite = _JumpSprite;
                    }
                }).AddTo(_MoveStreams);

            // Sets the jump sprite directly, without the dead, clear and riding filters that the
            // observers apply.
            if (!_IsGrounded)
            {
                _SpriteRenderer.sprite = _JumpSprite;
            }
        }

        /// <summary>
        /// 動き中更新.
        /// </summary>
        private void UpdateMove()
        {
            // _Move is used up each frame and reset to zero. The player therefore moves only on
            // frames where OnTapLeft or OnTapRight was called since the last Update, so input must
            // be sent every frame.
            Move();
            _Move = 0.0f;
        }

        /// <summary>
        /// 左へ移動.
        /// </summary>
        public void OnTapLeft()
        {
            _IsMove = true;
            // Sets a horizontal speed of 4.5 units per second for this frame only; UpdateMove
            // resets it.
            _Move = -Speed;
        }

        /// <summary>
        /// 右へ移動.
        /// </summary>
        public void OnTapRight()
        {
            _IsMove = true;
            _Move = Speed;
        }

        /// <summary>
        /// ジャンプ開始.
        /// </summary>
        public void OnTapJump()
        {
            // The request stays pending until Move performs a jump while grounded or OnTapJumpOff
            // clears it.
            _IsJump = true;
        }

        /// <summary>
        /// ジャンプ終了.
        /// </summary>
        public void OnTapJumpOff()
        {
            _IsJump = false;
        }

        /// <summary>
        /// 移動.
        /// </summary>
        public void Move()
        {
            // The horizontal velocity is replaced, not added to, while the vertical velocity from
            // gravity and jumps is kept.
            _Rigid.velocity = new Vector2(_Move, _Rigid.velocity.y);

            // 移動してるなら向きを変える.
            if (_Move > 0.0f && !_IsFacingRight)
            {
                Flip();
            }
            else if (_Move < 0.0f && _IsFacingRight)
            {
                Flip();
            }

            // 地面についているなら
            if (_IsGrounded && !_IsJump)
            {
                // The Provider component, if present, is told the player is not jumping. It is
                // looked up on every grounded frame.
                GetComponent<Provider>()?.SetJump(false);
                // 止まったらランフラグ抜く
                if (_IsRun && _Move.SafeEquals(0.0f))
                {
                    // The run flag follows horizontal input, but only while grounded. The running
                    // state from before a jump therefore stays unchanged in the air.
                    _IsRun = false;
                }
                // 移動したらランフラグ立てる
                else if (!_IsRun && !_Move.SafeEquals(0.0f))
                {
                    _IsRun = true;
                }
            }
            // ジャンプ.
            else if (_IsGrounded && _IsJump)
            {
                // Both flags are cleared at once, so each OnTapJump gives at most one jump. A
                // second jump cannot start before the collision streams report grounding again.
                _IsGrounded = false;
                _IsJump = false;

                // Any upward velocity is zeroed, so a jump's height does not add to an existing
                // rise. Downward velocity is kept, and the force of 800 then acts on it.
                if (_Rigid.velocity.y > 0.0f)
                {
                    _Rigid.velocity = new Vector2(_Rigid.velocity.x, 0.0f);
                }

                _Rigid.AddForce(new Vector2(0.0f, JumpPower));
                GetComponent<Provider>()?.SetJump(true);

                SoundManager.Instance?.PlaySe(SoundManager.Se.Jump);
            }
        }

        /// <summary>
        /// 向き変更.
        /// </summary>
        private void Flip()
        {
            // Facing stays fixed while riding, so input does not mirror the hidden player.
            if (_IsRiding)
            {
                return;
            }

            _IsFacingRight = !_IsFacingRight;
            _SpriteRenderer.flipX = !_SpriteRenderer.flipX;
        }

        /// <summary>
        /// きのこ演出開始.
        /// </summary>
        private void InitMushroom()
        {
            // The empty update stops input movement. The player scales to 2x and rises 0.75 units
            // over 0.5s with a bounce ease, and only the scale tween's completion returns to the
            // move state.
            _Update = UpdateMushroom;

            // ここに成長の表現.
            LeanTween.scale(gameObject, Vector3.one * 2.0f, 0.5f)
                .setEaseOutBounce()
                .setOnComplete(FinishedMushroom);
            LeanTween.move(gameObject, transform.position + new Vector3(0.0f, 0.75f, 0.0f), 0.5f)
                .setEaseOutBounce();

            SoundManager.Instance?.PlaySe(SoundManager.Se.GetMushroom);
        }

        /// <summary>
        /// きのこ演出中更新.
        /// </summary>
        private void UpdateMushroom()
        {
        }

        /// <summary>
        /// きのこ演出終了.
        /// </summary>
        private void FinishedMushroom()
        {
            SetAction(InitMove);
        }

        /// <summary>
        /// ワープ開始.
        /// </summary>
        private void InitWarp()
        {
            // The body is static and the update empty for the whole warp. After a 0.1s fade-out, a
            // dynamic camera is panned first; otherwise FinishWarp runs at once.
            _Update = UpdateWarp;
            _Rigid.bodyType = RigidbodyType2D.Static;

            // アニメーションストップ.
            _RunTween?.Kill();
            _SpriteRenderer.sprite = _IdleSprite;

            LeanTween.alpha(gameObject, 0.0f, 0.1f)
                .setOnComplete(() =>
                {
                    var cf = Camera.main.transform.GetComponent<CameraFollow>();
                    if (cf.IsDynamic)
                    {
                        cf.IsDisable = true;
                        var camPos = Camera.main.transform.position;
                        camPos.x = _Target.position.x;
                        // The pan lasts 0.1s per unit of distance from player to target; for
                        // example, 30 units gives 3s. Only the camera's x moves to the target.
                        LeanTween.move(cf.gameObject, camPos,
                            Vector3.Distance(transform.position, _Target.position) * 0.1f)
                            .setEaseLinear()
                            .setOnComplete(() =>
                            {
                                Camera.main.transform.GetComponent<CameraFollow>().IsDisable = false;
                                FinishWarp();
                            });
                    }
                    else
                    {
                        FinishWarp();
                    }
                });
        }

        /// <summary>
        /// ワープ中更新.
        /// </summary>
        private void UpdateWarp()
        {
        }

        /// <summary>
        /// ワープ終了.
        /// </summary>
        private void FinishWarp()
        {
            // The player is moved while invisible and then fades in over 0.1s. Afterwards the body
            // becomes dynamic with zero velocity, the collider is enabled and the move state
            // returns.
            transform.position = _Target.position;
            LeanTween.alpha(gameObject, 1.0f, 0.1f).setOnComplete(() =>
            {
                _Rigid.bodyType = RigidbodyType2D.Dynamic;
                _Rigid.velocity = Vector2.zero;
                _Coll.enabled = true;
                SetAction(InitMove);
            });
        }

        /// <summary>
        /// ワープを設定.
        /// </summary>
        public void SetWarp(Transform target)
        {
            // A dead player ignores warps. _Target must be set before InitWarp because the later
            // callbacks read it.
            if (_IsDead)
            {
                return;
            }

            _Target = target;
            InitWarp();
        }

        /// <summary>
        /// ワープ土管開始.
        /// </summary>
        private void InitWarpPipe()
        {
            // The collider is disabled and the body made static, so physics does not disturb the
            // scripted moves. The current sorting is saved, then replaced with the requested
            // values so the player draws relative to the pipe.
            _Update = UpdateWarpPipe;
            _Coll.enabled = false;
            _Rigid.bodyType = RigidbodyType2D.Static;
            _SortingName = _SpriteRenderer.sortingLayerName;
            _SortingOrder = _SpriteRenderer.sortingOrder;
            _SpriteRenderer.sortingLayerName = _ReqSortingName;
            _SpriteRenderer.sortingOrder = _ReqSortingOrder;

            // アニメーションストップ.
            _RunTween?.Kill();
            _IsRun = false;
            _IsGrounded = false;
            _SpriteRenderer.sprite = _IdleSprite;

            var moveTo = transform.position;
            // The entry slide moves 1.5 units in the _PipeFrom direction over 1s. Example:
            // Downward from y 5 ends at y 3.5. A value matching no case leaves the position
            // unchanged.
            switch (_PipeFrom)
            {
                case PipeDir.Upward:
                    moveTo.y += WarpOffset;
                    break;
                case PipeDir.Downward:
                    moveTo.y -= WarpOffset;
                    break;
                case PipeDir.Rightward:
                    moveTo.x += WarpOffset;
                    break;
                case PipeDir.Leftward:
                    moveTo.x -= WarpOffset;
                    break;
            }

            LeanTween.move(gameObject, moveTo, 1f).setEaseLinear()
                .setOnStart(() =>
                {
                    if (!_IsComplete)
                    {
                        return;
                    }

                    _IsComplete = true;
                })
                .setOnComplete(() =>
                {
                    // 非表示にして遅らせて再生.
                    _SpriteRenderer.enabled = false;
                    // The player stays hidden for _Delay seconds. It is then placed 1.5 units back
                    // from the target, against the _PipeTo direction, in the target's local space,
                    // so the target's rotation and scale apply. Example: Upward starts at local
                    // (0, -1.5) and slides up into the target.
                    Observable.ReturnUnit()
                        .Delay(TimeSpan.FromSeconds(_Delay))
                        .Subscribe(_ =>
                        {
                            _SpriteRenderer.enabled = true;

                            switch (_PipeTo)
                            {
                                case PipeDir.Upward:
                                    transform.position = _Target.TransformPoint(new Vector3(0.0f, -WarpOffset, 0.0f));
                                    break;
                                case PipeDir.Downward:
                                    transform.position = _Target.TransformPoint(new Vector3(0.0f, WarpOffset, 0.0f));
                                    break;
                                case PipeDir.Rightward:
                                    transform.position = _Target.TransformPoint(new Vector3(-WarpOffset, 0.0f, 0.0f));
                                    break;
                                case PipeDir.Leftward:
                                    transform.position = _Target.TransformPoint(new Vector3(WarpOffset, 0.0f, 0.0f));
                                    break;
                            }

                            // The middle actions fire when the exit slide begins. Null entries are
                            // skipped, but the list itself must be non-null.
                            _MiddleAct.ForEach(x => { x?.SendEvent(); });

                            // 移動中.
                            LeanTween.move(gameObject, _Target.position, 1f)
                                .setEaseLinear()
                                .setOnComplete(() =>
                                {
                                    // Once the exit slide ends, the camera is released,
                                    // FinishWarpPipe restores physics, sorting and the move state,
                                    // and the completion actions fire last.
                                    _IsComplete = true;
                                    Camera.main.transform.GetComponent<CameraFollow>().IsDisable = false;
                                    FinishWarpPipe();

                                    _CompleteAct.ForEach(x => { x?.SendEvent(); });
                                });

                            // Runs right after the exit slide starts. The camera is sent to the
                            // target with 0.3 passed to ForceMove and held until the slide
                            // completes.
                            var cf = Camera.main.transform.GetComponent<CameraFollow>();
                            if (cf != null)
                            {
                                cf.ForceMove(_Target.position, 0.3f);
                                cf.IsDisable = true;
                            }
                        });
                });
        }

        /// <summary>
        /// ワープ土管中更新.
        /// </summary>
        private void UpdateWarpPipe()
        {
        }

        /// <summary>
        /// ワープ土管終了.
        /// </summary>
        private void FinishWarpPipe()
        {
            // Undoes InitWarpPipe: the body is dynamic again with no leftover velocity, the
            // collider is enabled, and the sorting saved at pipe entry is restored.
            _Rigid.bodyType = RigidbodyType2D.Dynamic;
            _Rigid.velocity = Vector2.zero;
            _Coll.enabled = true;
            _SpriteRenderer.sortingLayerName = _SortingName;
            _SpriteRenderer.sortingOrder = _SortingOrder;
            SetAction(InitMove);
        }

        /// <summary>
        /// ワープ土管を設定.
        /// </summary>
        public void SetWarpPipe(Transform target, string layerName, int order, PipeDir from, PipeDir to, float delay, List<GameObject> middle, List<GameObject> complete)
        {
            // A dead player ignores pipes. Every field is stored before InitWarpPipe because its
            // delayed callbacks read them later.
            if (_IsDead)
            {
                return;
            }

            _Target = target;
            _ReqSortingName = layerName;
            _ReqSortingOrder = order;
            _PipeFrom = from;
            _PipeTo = to;
            _Delay = delay;
            _MiddleAct = middle;
            _CompleteAct = complete;
            InitWarpPipe();
            SoundManager.Instance.PlaySe(SoundManager.Se.EnterPipe);
        }
    }
}
