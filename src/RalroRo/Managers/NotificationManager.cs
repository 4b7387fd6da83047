/*
 * Shows a text notification on a singleton panel: Show sets the text and a deadline, and every
 * frame Update eases the panel's background toward a shown height while the deadline is ahead and
 * toward a hidden height after it passes.
 */
using RalroRo.Extensions;
using UnityEngine;

namespace RalroRo.Managers {
    public class NotificationManager : MonoBehaviour {
        public const string ClassName = "NotificationManager";
        public static NotificationManager instance = null;

        private float openTime = 0.0f;
        private Vector2 Positions;

        public CyriTiaGUIPanel panel;

        #region Singleton Methods

        public static void GetInstance() {
            if(instance == null) {
                if(GameObject.Find(ClassName)) {
                    instance = GameObject.Find(ClassName).GetComponent<NotificationManager>();
                }
                else {
                    // No object with the class name exists in the scene, so a copy is made from
                    // the resource of that name.
                    instance = Instantiate(Resources.Load(ClassName, typeof(NotificationManager))) as NotificationManager;
                }

                instance.name = ClassName;
            }
        }

        #endregion

        #region Unity Methods

        void Awake() {
            instance = this;
            // These are the shown and hidden heights: for a 1000-pixel-high screen they are 975
            // and 1050.
            Positions = new Vector2(Screen.height * 0.975f, Screen.height * 1.05f);
        }

        void Update() {
            panel["Background"].transform.position = panel["Background"].transform.position.SetY(openTime > Time.time ? Mathf.Lerp(panel["Background"].transform.position.y, Positions.x, Time.deltaTime * 5.0f) : Mathf.Lerp(panel["Background"].transform.position.y, Positions.y, Time.deltaTime * 5.0f));
        }

        #endregion

        #region Public Methods

        public static void Show(string text, float duration) {
            NotificationManager.GetInstance();

            // Calling Show again replaces the deadline, so the newest duration wins.
            instance.openTime = Time.time + duration;
            instance.panel["Background"]["Text"].SetText(text);
        }

        #endregion
    }
}
