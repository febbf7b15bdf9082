/*
 * Names one spreadsheet sheet by label and numeric id, serializable so Unity can edit arrays of
 * it.
 */
using System;

namespace Assets.SimpleLocalization
{
    [Serializable]
    public struct Sheet
    {
        public string Name;
        public long Id;
    }

}
