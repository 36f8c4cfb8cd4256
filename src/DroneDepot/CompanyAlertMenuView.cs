/*
 * Company alert menu view that adds no members to its AlertMenuView base.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NaughtyAttributes;
using Vodeo;

namespace DroneDepot {
public class CompanyAlertMenuView : AlertMenuView {

}

} // namespace
