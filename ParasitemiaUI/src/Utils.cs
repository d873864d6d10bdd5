/*
 * Holds assembly-wide static values for the UI: five text fields, F# lists of predefined PPI
 * entries and sensor sizes, and one counter.
 */
using System.Windows;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ParasitemiaCore;
using ParasitemiaUI;
using ParasitemiaUIControls;
using static ParasitemiaUI.Types;

namespace ParasitemiaUI
{
    internal static class Utils
    {
        internal static readonly string TextA;
        internal static readonly string TextB;
        internal static readonly string TextC;
        /// <summary>
        /// FSharpList is immutable, so these readonly lists cannot change once set.
        /// </summary>
        internal static readonly FSharpList<PredefinedPPI> PredefinedPPIs;
        internal static readonly FSharpList<SensorSize> SensorSizes;
        internal static readonly string TextD;
        internal static readonly string TextE;
        /// <summary>
        /// The only field not readonly; any code in the assembly may change it.
        /// </summary>
        internal static int Counter;
    }
}
