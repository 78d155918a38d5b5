/*
 * Sets an effect button's icons when ButtonName is assigned. It loads "EffectIcons/" plus the
 * name, applies that sprite at native size to every image in needChangeSprites, and puts the
 * shared "effect_icon" sprite on every background image. If the icon is missing, it logs an error
 * and returns before changing any image, backgrounds included. The property is write-only.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class GameShowEffectButtonView : MonoBehaviour
    {
        [SerializeField]
        Image[] needChangeSprites;

        [SerializeField]
        private Image[] needChangeBgSprites;

        public string effectName;

		private string _buttonName;
        public string ButtonName
        {
            set
            {
                _buttonName = value;
                var firstSprite = Resources.Load("EffectIcons/" + _buttonName, typeof(Sprite)) as Sprite;
                if (firstSprite == null)
                {
                    Debug.LogError("---------image url is error-----" + value);
                    return;
                }
                foreach (var img in needChangeSprites)
                {
                    img.sprite = firstSprite;
                    img.SetNativeSize();
                }

                var bgSprite = Resources.Load("EffectIcons/effect_icon", typeof(Sprite)) as Sprite;
                foreach (var img in needChangeBgSprites)
                {
                    img.sprite = bgSprite;
                }

            }
        }


    }
}
