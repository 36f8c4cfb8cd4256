/*
 * Plain data snapshots that the prototype city menus display. Controllers hand one of these
 * structs to a view, which copies its fields into text, colours and pooled child rows. Ids are
 * uint here and are cast to int or ushort when they are passed back to the depot system.
 */
using UnityEngine;

namespace DroneDepot.CityProto
{
    public struct DepotData
    {
        public uint id;
        public string name;
        public bool isOwned;
        public bool hasSuppliers;
        /// <summary>
        /// The depot menu ignores this number when hasSuppliers is true and shows "Infinite"
        /// instead.
        /// </summary>
        public float availableDps;
        public float generatedDps;
        public float demandDps;
        public float localDps;
        public float blimpDps;
        public float rps;
        public float upkeep;
        public int lotsInRange;
        public int price;
        public SquareData[] squares;
        public RouteData[] routes;
        /// <summary>
        /// Holds world X and Z; the icon view projects it at world height 0.
        /// </summary>
        public Vector2 position;
    }

    public struct SquareData
    {
        public uint id;
        public SquareType type;
        public float power;
    }

    public enum SquareType
    {
        /// <summary>
        /// Empty has no case in the square view, so it draws white with blank text.
        /// </summary>
        Empty, Dps, BlimpDps, Research
    }

    public struct RouteData
    {
        public uint id;
        public uint destinationId;
        public string destinationName;
        public float currentlyLoaded;
        public float maxCapacity;
        public float distance;
        public int numBlimps;
        public int numDockedBlimps;
    }

    public struct NeighborhoodData
    {
        public uint id;
        public string name;
        public float wealth;
        public int lots;
        public float avgDensity;
        public float totalDemand;
        public Vector2 position;
    }

    public struct ResearchData
    {
        public ResearchFieldData[] fields;
    }
    
    public struct ResearchFieldData
    {
        public uint id;
        public string name;
        public string curValue;
        public string nextValue;
        public float curResearch;
        /// <summary>
        /// Divisor for the progress bar: curResearch 25 with goalResearch 100 fills a quarter of
        /// the bar.
        /// </summary>
        public float goalResearch;
        public bool isActive;
    }
    
    public struct CityHeaderData
    {
        public int money;
        public float profitPerSec;
        public float dronesPerSec;
        public float researchPerSec;
        public float researchProgress;
        public bool isResearching;
    }
}
