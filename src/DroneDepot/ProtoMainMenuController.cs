/*
 * Adds a second start action to the main menu: while enabled, it listens to the view's
 * onClickStart2 event and loads the scene named by startSceneName2. It subscribes in OnEnable and
 * unsubscribes in OnDisable, so a disabled menu does not react.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Vodeo;
using Vodeo.Cities;
using Vodeo.GameDesign.Resources;

namespace DroneDepot
{
    public class ProtoMainMenuController : MainMenuController
    {
        public ProtoMainMenuView protoView;

        public string startSceneName2;

        public override void OnEnable()
        {
            base.OnEnable();
            protoView.onClickStart2 += OnClickStart2;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            protoView.onClickStart2 -= OnClickStart2;
        }

        public void OnClickStart2()
        {
            SceneManager.LoadScene(startSceneName2);
        }
    }
}
