/*
 * Carries one package from a drone pad on a round trip that pays for its order. AddObject parks
 * the package at packagePoint and starts TakeOffCo. TakeOffCo detaches the drone from its pad,
 * flies it out along the pad's curve, and hides it for the order's distance in seconds. It then
 * destroys the package and books money, market share and the day's tallies before flying back and
 * re-adding itself to the pad. The pad is checked after every frame of flight; if it is gone, the
 * drone unspawns and destroys itself instead of returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class DeliveryDrone : DepotObject, IDepotObjectContainer
    {
        public System.Action<DepotObject> onObjectAdded { get; set; }
        public System.Action<DepotObject> onObjectRemoved { get; set; }

        public Package depotObject { get; private set; }
        public DronePad pad { get; set; }

        public GameObject visuals;
        public Transform packagePoint;

        public override void Unspawn()
        {
            // A carried package is unspawned and destroyed with the drone rather than left behind.
            if (depotObject != null)
            {
                depotObject.Unspawn();
                Destroy(depotObject.gameObject);
            }

            base.Unspawn();
        }

        /// <summary>
        /// A Product whose state reports isOrdered false is refused. A Product with a null state
        /// passes this check, because the lifted comparison is false. Anything else is accepted
        /// only if it is IDeliverable.
        /// </summary>
        public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            if (depotObject is Product && (depotObject as Product).state?.isOrdered == false)
            {
                return false;
            }

            return depotObject is IDeliverable;
        }

        public void AddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            depotObject.transform.SetParent(packagePoint);
            depotObject.transform.localPosition = Vector3.zero;
            depotObject.transform.localRotation = Quaternion.identity;
            if (depotObject.isGrabbable)
            {
                depotObject.grabbable.canGrab = false;
            }
            // The cast needs a Package; any other DepotObject throws here, after its transform has
            // already been reparented.
            this.depotObject = (Package)depotObject;
            depotObject.containers.Add(this);

            onObjectAdded?.Invoke(depotObject);

            // Adding the package is what launches the drone, so pad must already be set.
            StartCoroutine(TakeOffCo());
        }

        public void RemoveObject(DepotObject depotObject)
        {
            // Only the package currently carried can be removed; any other object just logs an
            // error.
            if (this.depotObject == depotObject)
            {
                this.depotObject = null;
                depotObject.containers.Remove(this);
                onObjectRemoved?.Invoke(depotObject);
            }
            else
            {
                Debug.LogError("Trying to remove object not present.");
            }
        }

        public DepotObject[] GetObjects()
        {
            if (depotObject == null) return new DepotObject[0] { };
            return new DepotObject[] { depotObject };
        }

        IEnumerator TakeOffCo()
        {
            // Keeps the package taken at takeoff in hand for the payout and destruction at the end
            // of the trip.
            DepotObject delivery = depotObject;
            
            pad.RemoveObject(this);

            float flyTime = 2f;
            // The order is looked up by the package's first product ID, and its distance becomes
            // the seconds spent away.
            OrderState order = OrderPool.I.GetOrderForProduct(depotObject.productIDs.First());
            float awayTime = order.distance;
            
            float t = 0f;
            while (t < flyTime)
            {
                t += Time.deltaTime;
                float ratio = Mathf.Clamp01(t / flyTime);
                // The ratio runs from 0 to 1 over flyTime, so the drone moves from one end of the
                // pad's curve to the other in two seconds.
                transform.position = pad.transform.TransformPoint(pad.curve.GetPoint(ratio, false));
                yield return null;
                if (pad == null) break;
            }

            visuals.SetActive(false);

            yield return new WaitForSeconds(awayTime);
            
            // Pay scales with the product count: a payment of 50 and 3 product IDs gives 150,
            // stamped as "+150D".
            int pay = CompanyController.I.payment * depotObject.productIDs.Count;
            float marketShare = CompanyController.I.marketShareFactor;
            
            RemoveObject(delivery);
            delivery.Unspawn();
            Destroy(delivery.gameObject);
            CompanyController.I.state.money.Gain(pay);
            OrderPool.I.orderMenuController.onOrderFulfilled?.Invoke(order);
            if (pad != null)
            {
                CompanyController.I.depot.view.ShowStamp(string.Format("+{0}D", pay), pad.GetCell().coords);
            }
            CompanyController.I.state.marketShare += marketShare;
            Debug.Log("Company market share: " + CompanyController.I.state.marketShare);
            CompanyController.I.state.weekDeliveries[CompanyController.I.state.currentday] += 1;
            CompanyController.I.state.weekProfits[CompanyController.I.state.currentday] += pay;
            if (audioManager != null)
            {
                audioManager.Play("CashRegister");
            }
            if (pad == null) // Adding failsafe here
            {
                Unspawn();
                Destroy(gameObject);
                yield break;
            }
            visuals.SetActive(true);

            t = 0f;
            while (t < flyTime)
            {
                t += Time.deltaTime;
                // The reversed ratio, from 1 down to 0, flies the same curve back toward the pad.
                float ratio = 1f - Mathf.Clamp01(t / flyTime);
                transform.position = pad.transform.TransformPoint(pad.curve.GetPoint(ratio, false));
                yield return null;
                if (pad == null) break;
            }

            if (pad == null)
            {
                Unspawn();
                Destroy(gameObject);
                yield break;
            }

            // Re-adding the drone to its pad ends the round trip.
            pad.AddObject(this, Vector3Int.zero);
        }
    }
}
