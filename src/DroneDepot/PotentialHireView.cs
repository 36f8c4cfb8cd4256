using System;
using UnityEngine;
using Vodeo;
using UnityEngine.UI;
using TMPro;
using Vodeo.GameDesign.Resources;
using Vodeo.Saving;

namespace DroneDepot
{
public class PotentialHireView : MonoBehaviour
{
  public HumanState potentialHire{ get; private set; }
  public Action<HumanState> onClickHire;

  public Image thumbnail;
  public TMP_Text nameField;
  public TMP_Text hireBonusField;
  public TMP_Text wageField;

  public Vodeo.ToggleButton hireButton;
  void OnEnable()
  {
    // Pairs with the removal in OnDisable so each enable adds one handler.
    hireButton.onConfirm += OnClick;
  }

  void OnDisable()
  {
    hireButton.onConfirm -= OnClick;
  }


  // this stays in PotentialHireView
  // because onClick is not using the original hire in the list, only the HumanState part
  // ie. the stats we pass to the employee on their way to being hired
  public void ShowHire(HumanState hire) {
    potentialHire = hire;
    nameField.text = hire.name;
    hireBonusField.text = hire.hireBonus.ToString();
    wageField.text = hire.wage.ToString();
  }

  void OnClick()
  {
    // Passes the hire last given to ShowHire; it stays null until ShowHire runs, and nothing
    // happens without a listener.
    onClickHire?.Invoke(potentialHire);
  }
}
}
