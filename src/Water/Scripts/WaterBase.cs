/*
 * Declares water quality tiers ordered Low to High by value, and water modes marked as flags so
 * Reflective and Refractive combine to 3.
 */
#pragma warning disable 618, 1591

using System;
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public enum WaterQuality
    {
        High = 2,
        Medium = 1,
        Low = 0,
    }
}

namespace LPWAsset
{
    /// <summary>
    /// Water modes.
    /// </summary>
    [Flags]
    public enum WaterMode
    {
        Simple = 0,
        Reflective = 1,
        Refractive = 2,
    }
}
