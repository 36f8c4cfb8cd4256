using UnityEngine;

namespace DroneDepot{
    /// <summary>
    /// Tuning values set on the component in the editor and read by Game and the systems.
    /// </summary>
    public class GameplayVariables : MonoBehaviour
    {
        public int startingMoney;
        public float blimpSpeed;
        //lots per depot
        public int averageLotsInRange;
        /// <summary>
        /// Used as the NextInt bound, so each die rolls 1..squareCountDice.
        /// </summary>
        public int squareCountDice;
        /// <summary>
        /// Number of dice summed per depot. Zero gives depots with no squares.
        /// </summary>
        public int squareCountDiceAmount;
        public float demandPerLot;
        public float depotCostPerLot = 100f;
        /// <summary>
        /// Exponent applied to a depot's base lot count when pricing it.
        /// </summary>
        public float depotCostExponential = 1.5f;
        /// <summary>
        /// Multiplies the price of depots that start with suppliers, including the player's
        /// starting depot.
        /// </summary>
        public float shippingDepotModifer = 2f;

        public int dpsGeneratorPrice;
        public int blimpBpsGeneratorPrice;
        public int researchGeneratorPrice;

        // Ships
        public int blimpPrice;
        
        //Starting  values of increasable variables in truck and business
        public int baseBlimpCapacity;
        public int blimpCapacityPerLevel;

        public float baseResearchSpeed;
        public float researchSpeedPerLevel;

        public float baseDPS;
        public float DPSPerLevel; 
        public float baseBlimpDPS;
        public float BlimpDPSPerLevel; 

        public float baseDroneRange;
        public float droneRangePerLevel;

        /// <summary>
        /// Per-level value used for upkeep, which scales with level.
        /// </summary>
        public float upKeepLogarithmPerLevel;

        //Time factors for researching
        public float baseRangeResearchTime; 
        public float rangeResearchExponent;
        public float baseDPSResearchTime;
        public float dpsResearchExponent;
        public float baseBpsResearchTime;
        public float bpsResearchExponent;
        public float baseUpkeepResearchTime; 
        public float upkeepResearchExponent;
        public float baseRpsResearchTime;
        public float rpsResearchExponent;
        public float baseCapacityResearchTime;
        public float capacityResearchExponent;

        // upkeep costs scale with level by default, scaling with purchase count.
        // linear scaling doesn't work economically, so there's no upgrade for those.
        public float dpsUpkeep;
        public float bpsUpkeep;
        public float rpsUpkeep;
        public float depotUpkeep;
        public float blimpUpkeep;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

    }   
}
