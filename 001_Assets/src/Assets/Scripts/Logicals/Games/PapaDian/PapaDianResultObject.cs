/*
 * Declares an empty tracking result object type for this game.
 */
using Assets.Scripts.Logicals.ARplay;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.PapaDian
{
    public class PapaDianResultObject : Cyvezo.ARFramework.TrackableResultObject
    {

    }
}
