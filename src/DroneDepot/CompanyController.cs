/*
 * Keeps the company's money, staff and calendar state and drives the game clock. Update counts
 * down tickFrequency seconds and raises onTick. OnTick advances time by minutesPerTick, caps and
 * decays market share and runs orders. It then raises onMonth and onDay when the derived calendar
 * fields change: monthly wages are paid, and the ten-slot daily history moves forward. Money
 * changes pause time and show an alert prompt once each time a threshold band is entered.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Vodeo;
using Vodeo.GameDesign.Events;
using Vodeo.GameDesign.Resources;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace DroneDepot {
/// <summary>
/// Calendar breakdown built by GetTimeState, with 30-day months and 12-month years.
/// </summary>
public class TimeState {
	public int minute;
	public int hour;
	public int day;
	public int month;
	public int year;
}

public class CompanyState {
	public Vodeo.GameDesign.Resources.Resource money { get; private set; }
	public List<DepotState> depots { get; private set; }
	public List<HumanState> humans { get; private set; }
	public uint time { get; set; } // in minutes
	/// <summary>
	/// Ring buffers of daily totals, indexed by currentday; averages divide by all ten slots,
	/// including ones not yet filled.
	/// </summary>
	public float[] weekDeliveries = new float[10];
	public float[] weekProfits = new float[10];
	public float marketShare;
	public int currentday;

	public CompanyState() {
		money = new Vodeo.GameDesign.Resources.Resource(0, aMax: -1);
		// Allowing negative money is what lets the negative-money alert ever fire.
		money.canGoNegative = true;
		depots = new List<DepotState>();
		humans = new List<HumanState>();
	}

	/// <summary>
	/// Example: time 1500 gives minute 0 (1500 % 60), hour 1 (25 % 24), day 1 (1500 / 1440) and
	/// month 0; year is not wrapped.
	/// </summary>
	public TimeState GetTimeState() {
		return new TimeState {
			minute = (int)(time % 60),
			hour = (int)((time / 60) % 24),
			day = (int)((time / (60 * 24)) % 30),
			month = (int)((time / (60 * 24 * 30)) % 12),
			year = (int)((time / (60 * 24 * 30 * 12)))
		};
	}

	public float GetAverageDailyDeliveries()
	{
		float sum = 0;
		for (int i = 0; i < weekDeliveries.Length; i++){
			sum += weekDeliveries[i];
		}
		sum /= weekDeliveries.Length;
		return sum;
	}

	public float GetAverageDailyProfits()
	{
		float sum = 0;
		for (int i = 0; i < weekProfits.Length; i++){
			sum += weekProfits[i];
		}
		sum /= weekProfits.Length;
		return sum;
	}
}


public class CompanyController : MonoBehaviour 
{
	public static CompanyController I;
	public int startingFunds = 60000;
	public int wage = 500;

	[Header("Time")]
	public float tickFrequency = 0.5f;
	public int minutesPerTick = 60;
	public int yearsToBeat = 10;

	[Header("Market Share")]
	public float marketShareDecay = 0.995f;
	public float marketShareFactor = .01f;
	public int payment = 5;
	public CompanyState state { get; private set; }
	public Action onTick;
	public Action onMonth;
	public Action onDay;

	/// <summary>
	/// This starts at 0, so the first Update ticks at once.
	/// </summary>
	float tickTimeRemaining;
	/// <summary>
	/// 0 matches time 0, so the first tick (time 60) raises neither onMonth nor onDay.
	/// </summary>
	int curMonth;
	int curDay;

	[Header("Prototype Alerts")]
	public int highMoneyThresh = 300000;
	public int lowMoneyThresh = 10000;
	public string alertHeader = "From the Desk of Milton Freedom";
	public string highMoneyAlert = "Profits are high and our cash reserves are healthy. Free enterprise is a wonderful thing, isn't it? ";
	public string lowMoneyAlert = "A wise man judges people by results, not intentions. For your sake, let's hope we see better results in the future.";
	public string negMoneyAlert = "As a company executive you have one job and one job only: to make as much money as possible for shareholders. Surely you can handle that simple task?" + 
		"\n\nYou have 2 months to turn things around, or we'll be forced to reconsider our choice of leadership.";
	/// <summary>
	/// One-shot latches; entering one band clears the others so that band can alert again later.
	/// </summary>
	bool atHighMoney;
	bool atLowMoney;
	bool atNegativeMoney;

	[Header("Pointers")]
	public DepotController depot;
	public CompanyAlertMenuController alertMenu;
	public TimeMenuController timeMenu;

#region GETTERS_SETTERS
#endregion
	void Awake() 
	{
		// Singleton: any later instance destroys its whole GameObject, and is disabled at once so
		// that it never enables without a state.
		if (I != null) {
			enabled = false;
			Destroy(this.gameObject);
			return;
		}
		I = this;
		Structure.allStructures = new List<Structure>();
		state = new CompanyState();
		// Awake runs before OnEnable subscribes OnChangeMoney, so the starting funds raise no
		// alert.
		state.money.SetAmount(startingFunds);
	}

	void OnEnable() {
		onTick += OnTick;
		onMonth += OnMonth;
		onDay += OnDay;
		state.money.onChangeAmount += OnChangeMoney;
	}

	void OnDisable() {
		onTick -= OnTick;
		onMonth -= OnMonth;
		onDay -= OnDay;
		state.money.onChangeAmount -= OnChangeMoney;
	}

	void Update() {
		tickTimeRemaining -= Time.deltaTime;
		// At most one tick per frame; any overshoot past zero is dropped when the timer resets.
		if (tickTimeRemaining <= 0) {
			onTick?.Invoke();
			tickTimeRemaining = tickFrequency;			
		}
	}

	void OnTick() {
		state.time += (uint)minutesPerTick;

		// Capping before decay keeps share at or below marketShareDecay after every tick.
		if(state.marketShare > 1) 
		{
			state.marketShare = 1;
		}
		state.marketShare = state.marketShare * marketShareDecay;

		OrderPool.I.doOrders();
		TimeState ts = state.GetTimeState();
		// Month is checked before day, so onMonth fires first when both roll over together.
		if (ts.month != curMonth)
		{
			curMonth = ts.month;
			onMonth?.Invoke();
		}

		if (ts.day != curDay) 
		{
			curDay = ts.day;
			onDay?.Invoke();
		}
	}

	void OnMonth() {
		int wagesToPay = 0;
		foreach (HumanState hs in state.humans) {
			wagesToPay += hs.wage;
		}
		
		// Sums each human's wage as fixed at hire time.
		state.money.Lose(wagesToPay);
		Debug.Log($"Monthly Expense: Wages (-{wagesToPay}D)");
	}

	void OnDay() {
		Debug.Log("Average deliveries per day: " + state.GetAverageDailyDeliveries());
		Debug.Log("Average profits per day: " + state.GetAverageDailyProfits());
		// Moves to the next slot and clears it, wrapping from 9 to 0.
		state.currentday = (state.currentday + 1) % (state.weekDeliveries.Length);
		state.weekDeliveries[state.currentday] = 0;
		state.weekProfits[state.currentday] = 0;
	}

	/// <summary>
	/// Checks run in order high, negative, low. Low is skipped while atNegativeMoney, so going from
	/// -100 back to 5000 raises no alert until high resets the latches.
	/// </summary>
	async void OnChangeMoney(ResourceChangeRecord record) {
		if (!atHighMoney && record.resultAmount > highMoneyThresh) {
			atHighMoney = true;
			atLowMoney = false;
			atNegativeMoney = false;
			timeMenu.Pause();
			await alertMenu.Prompt(alertHeader, highMoneyAlert);
			timeMenu.Play();
		}
		else if (!atNegativeMoney && record.resultAmount < 0) {
			atNegativeMoney = true;
			atHighMoney = false;
			atLowMoney = false;
			timeMenu.Pause();
			await alertMenu.Prompt(alertHeader, negMoneyAlert);
			timeMenu.Play();
		}
		else if (!atLowMoney && !atNegativeMoney && record.resultAmount < lowMoneyThresh) {
			atLowMoney = true;
			atHighMoney = false;
			atNegativeMoney = false;
			timeMenu.Pause();
			await alertMenu.Prompt(alertHeader, lowMoneyAlert);
			timeMenu.Play();
		}
	}
	/// <summary>
	/// Completes after the next onTick invocation, using a temporary handler that is removed
	/// afterwards.
	/// </summary>
	public async Task WaitUntilTick() {
		bool didTick = false;
		Action tickEvent = () => { didTick = true; };
		onTick += tickEvent;
		await AsyncUtils.WaitUntil(() => didTick);
		onTick-=tickEvent;
	}
	public void HireHuman(HumanState human) {
		// Any wage already on the human is overwritten by the current wage setting.
		human.wage = wage;
		state.humans.Add(human);
		state.money.Lose(human.hireBonus);
	}
} 
} // namespace
