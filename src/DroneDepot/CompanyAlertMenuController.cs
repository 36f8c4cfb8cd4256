/*
 * Alert menu controller whose only addition is typed access to its view as a company alert view.
 */
using Vodeo;
using Vodeo.GameDesign.Events;

namespace DroneDepot {
public class CompanyAlertMenuController : AlertMenuController {

#region GETTERS_SETTERS
public CompanyAlertMenuView companyAlertView { get => view as CompanyAlertMenuView; }
#endregion
} // class

} // namespace
