/*
 * Controls game speed through the time menu view. Play and Pause only ask the view to change mode;
 * Time.timeScale and timeMode change in OnSetTimeMode, which runs when the view raises
 * onSetTimeMode. The Pause input action switches between Pause and Normal, and enabling the
 * component requests Normal.
 */
using UnityEngine;
using Vodeo;

namespace DroneDepot{
    public class TimeMenuController : MonoBehaviour{
        public TimeMenuView view;
        public int timeMode { get; set; } = (int)TimeMode.Normal;

        public bool isPlaying => timeMode != (int)TimeMode.Pause;

        void OnEnable()
        {
            view.onSetTimeMode += OnSetTimeMode;
            Play();
        }
        void OnDisable(){
            view.onSetTimeMode -= OnSetTimeMode;
        }

        void Update(){
            if (VodeoInput.I.IsActionTriggered("Pause"))
            {
                if (isPlaying)
                {
                    Pause();
                }
                else
                {
                    Play();
                }
            }
        }

        void OnSetTimeMode(int timeMode)
        {
            switch (timeMode)
            {
                case (int)TimeMode.x5:
                    Time.timeScale = 5f;
                    break;
                case (int)TimeMode.x10:
                    Time.timeScale = 10f;
                    break;
                default:
                    // Any mode other than x5 and x10 uses its own integer value as the time scale.
                    Time.timeScale = timeMode;
                    break;
            }
            this.timeMode = timeMode;
        }

        public void Pause()
        {
            view.SetTimeMode((int)TimeMode.Pause);
        }

        public void Play()
        {
            view.SetTimeMode((int)TimeMode.Normal);
        }
    }
}
