/*
 * Runs a drag puzzle on _DragObject through its drag start and drag end touch streams, which are
 * ignored while the component is disabled or timeScale is zero. Drag start lifts the sprite to the
 * UI sorting layer and shows _ActivateButtons without making them interactive. Drag end compares
 * the distance moved with _ThresholdSenconds: a far enough drag enables the buttons and launches
 * the body upward, and a shorter one restores the sorting and hides the buttons.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LansaNo.App.Action.Gimmick
{
	public class Stage9 : MonoBehaviour
	{
		[SerializeField]
		private GameObject _DragObject;
		[SerializeField]
		private float _ThresholdSenconds = 1f;
		[SerializeField]
		private SpriteRenderer _SpriteRenderer;
		[SerializeField]
		private List<Button> _ActivateButtons;

		private void Start()
		{
			var posStart = this._DragObject.transform.position;
			var sortingLayerName = string.Empty;
			var sortingOrder = 0;
		    var beginDrag = this._DragObject.GetComponent<Touch.IObservableDragStart>();
		    beginDrag?.OnDragStart().Where(_ => enabled).Where(_ => Time.timeScale > 0f).Subscribe(pos => {
		        // The sorting values are saved here so that a short drag can restore them at drag
		        // end.
		        sortingLayerName = this._SpriteRenderer.sortingLayerName;
		        sortingOrder = this._SpriteRenderer.sortingOrder;
		        this._SpriteRenderer.sortingLayerName = "UI";
		        this._SpriteRenderer.sortingOrder = -1;
		        this._ActivateButtons.ForEach(x =>
		        {
		            x.enabled = false;
		            x.gameObject.SetActive(true);
		        });
		    });

		    var drag = this._DragObject.GetComponent<Touch.IObservableDrag>();
		    drag?.OnDrag().Where(_ => enabled).Where(_ => Time.timeScale > 0f).Subscribe(pos => {});

		    var endDrag = this._DragObject.GetComponent<Touch.IObservableDragEnd>();
		    endDrag?.OnDragEnd().Where(_ => enabled).Where(_ => Time.timeScale > 0f).Subscribe(pos => {
		        if (Vector3.Distance(this._DragObject.transform.position, posStart) >= this._ThresholdSenconds)
		        {
		            this._ActivateButtons.ForEach(x =>
		            {
		                x.enabled = true;
		            });
		            // The body becomes Dynamic with its velocity cleared, so the upward force of
		            // 200 gives the same launch every time.
		            var rigid = this._DragObject.GetComponent<Rigidbody2D>();
		            rigid.bodyType = RigidbodyType2D.Dynamic;
		            rigid.velocity = Vector2.zero;
		            rigid.AddForce(new Vector2(0, 200f));
		        } else {
		            this._SpriteRenderer.sortingLayerName = sortingLayerName;
		            this._SpriteRenderer.sortingOrder = sortingOrder;
		            this._ActivateButtons.ForEach(x =>
		            {
		                x.gameObject.SetActive(false);
		            });
		        }
		    });
		}
	}
}
