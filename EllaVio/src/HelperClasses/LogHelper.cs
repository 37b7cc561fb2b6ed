/*
 * LogHelper has only an empty constructor. RevitSteelData is a serializable record whose two lists
 * start empty, so callers can add entries without null checks.
 */
using System;
using System.Collections.Generic;

using IFCoutCommon;

namespace EllaVio.HelperClasses
{
    public class LogHelper
    {
        public LogHelper()
        {
        }
    }

    [Serializable]
    public class RevitSteelData
    {
        public string Root { get; set; }
        public List<string> FullFamilyFilePaths { get; set; }
        public List<List<string>> SteelShapNames { get; set; }
        public RevitSteelData()
        {
            FullFamilyFilePaths = new List<string>();
            SteelShapNames = new List<List<string>>();
        }
    }

}
