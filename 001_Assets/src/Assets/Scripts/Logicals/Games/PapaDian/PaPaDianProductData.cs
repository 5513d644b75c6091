/*
 * Holds a tips string and an obtainUrl string as plain public fields.
 */
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.PapaDian
{
    class PaPaDianProductData
    {
        public string tips;
        public string obtainUrl;
    }
}
