/*
 * Tiles a texture by world size and scrolls it continuously.
 */
namespace LansaNo.App.Action
{
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;

    public class UVScrollRepeat : MonoBehaviour
    {
        [SerializeField]
        Vector2 _Speed;

        void Start()
        {
            var mr = GetComponent<MeshRenderer>();
            // Reading .mesh gives this object its own mesh instance, so the UV change does not
            // affect other objects.
            var mesh = GetComponent<MeshFilter>().mesh;

            var scaleX = transform.lossyScale.x;
            var scaleY = transform.lossyScale.y;

            // Assumes four vertices ordered bottom-left, top-right, bottom-right, top-left, and
            // sets UVs equal to the scale, so a 3×2 object repeats the texture 3 by 2 times.
            mesh.uv = new Vector2[]
            {
                new Vector2(0,0),
                new Vector2(scaleX,scaleY),
                new Vector2(scaleX,0),
                new Vector2(0,scaleY)
            };

            float time = 0f;
            this.UpdateAsObservable().Subscribe(_ => 
            {
                time += Time.deltaTime;

                // Offset grows with elapsed time, e.g. a speed of (0.5, 0) after 4 s gives (2, 0).
                Vector2 offset = _Speed * time;
                mr.material.SetTextureOffset("_MainTex", offset);
            });
        }
    }
}
