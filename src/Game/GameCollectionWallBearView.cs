/*
 * Switches a wall model between its own material and a grey one. Start copies the renderer's
 * material as the normal one; the grey material is loaded from data.greyMatPath the first time it
 * is needed and then reused. SetData must come before ChangeSkin(true), and Start must have run
 * before any ChangeSkin call.
 */
using UnityEngine;
using TabTale;

namespace Game
{
    public class GameCollectionWallBearView : GameView
    {
        private Material normalMat;
        private Material greyMat;
        private MeshRenderer mr;
        private CollectItemData data;
        protected override void Start()
        {
            base.Start();
            mr = GetComponent<MeshRenderer>();
            normalMat = GameObject.Instantiate<Material>(mr.material);
        }

        public void SetData(CollectItemData pData)
        {
            data = pData;
        }

        public void ChangeSkin(bool isGrey)
        {
            if (isGrey)
            {
                if (greyMat == null)
                {
                    greyMat = GameObject.Instantiate(Resources.Load<Material>(data.greyMatPath));
                }
                mr.material = greyMat;
            }
            else
            {
                mr.material = normalMat;
            }
        }
    }
}
