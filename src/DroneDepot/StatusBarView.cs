/*
 * Fills the top status bar with company data: money, in-game date and time, market share, and
 * profit and wage figures. It binds itself on the first frame and then redraws the text fields
 * each time CompanyController raises onTick.
 */
using Shapes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vodeo;
using Vodeo.GameDesign.Resources;

namespace DroneDepot
{
    public class StatusBarView : MonoBehaviour
    {
        public ResourceView moneyView;

        public TMP_Text timeField;

        public TMP_Text marketField;

        public Image[] marketPies;

        public TMP_Text tempField;

        public string[] monthNames;

        bool firstFrame = true;

        private void Update()
        {
            // Runs once: it binds the money view, subscribes to ticks and draws straight away
            // instead of waiting for the first tick.
            if (firstFrame)
            {
                firstFrame = false;

                moneyView.SetResource(CompanyController.I.state.money);
                CompanyController.I.onTick += OnTick;
                OnTick();
            }
        }

        private void OnDestroy()
        {
            // The tick handler is released with the view, so a company that keeps ticking does
            // not write to a destroyed bar.
            if (CompanyController.I != null)
            {
                CompanyController.I.onTick -= OnTick;
            }
        }

        private void OnTick()
        {   
            TimeState timeState = CompanyController.I.state.GetTimeState();
            // The displayed day is one higher than the stored day, so a stored 0 is shown as 1st.
            timeState.day++;
            // Years count down from yearsToBeat. With yearsToBeat 10 and year 3 this shows 7BR.
            // Once the value is negative it shows AR, without the sign: year 11 shows 1AR.
            timeState.year = CompanyController.I.yearsToBeat - timeState.year;
            string BRorAR = (timeState.year >= 0) ? "BR" : "AR";
            timeField.text = $"{timeState.hour}:{timeState.minute.PrependZeroes(2)} {monthNames[timeState.month]} {AddOrdinal(timeState.day)}, {Mathf.Abs(timeState.year)}{BRorAR}";

            // Market share is a fraction: 0.234 becomes 23%.
            string marketShareString = Mathf.Round(CompanyController.I.state.marketShare * 100).ToString();
            marketField.text = $"{marketShareString}%";
            foreach (Image pie in marketPies)
            {
                // Each pie is filled to at least 0.01, so a zero share still shows a sliver.
                pie.fillAmount = Mathf.Max(CompanyController.I.state.marketShare, 0.01f);
            }

            int totalWages = 0;
            foreach (HumanState human in CompanyController.I.state.humans)
            {
                totalWages += human.wage;
            }

            // Estimates a month as 30 days of the average daily profit: 12.4 per day gives 372.
            int monthlyProfits = Mathf.RoundToInt(CompanyController.I.state.GetAverageDailyProfits() * 30);
            tempField.text = $"(Monthly Profits: ~{monthlyProfits}D | Monthy Expenses: -{totalWages}D)";

        }

        /// <summary>
        /// Numbers ending in 11 to 13 within each hundred take th, so 11th and 112th, but 21st,
        /// 102nd and 23rd. Zero and negative numbers get no suffix.
        /// </summary>
        private string AddOrdinal(int num)
        {
            if (num <= 0) return num.ToString();

            switch (num % 100)
            {
                case 11:
                case 12:
                case 13:
                    return $"{num}th";
            }

            switch (num % 10)
            {
                case 1:
                    return $"{num}st";
                case 2:
                    return $"{num}nd";
                case 3:
                    return $"{num}rd";
                default:
                    return $"{num}th";
            }
        }
    }
}
