/*
 * Marks a field for BaseUI's reflection lookup with a child Path and an optional comma-separated
 * Multiple list of names. Constructors set omitted parts to string.Empty, which BaseUI reads as
 * "the root" for Path and "no list" for Multiple.
 */
using System;

namespace BaseUI
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class UIPathAttribute : Attribute
    {
        private string mPath;
        private string mMultiple;

        public UIPathAttribute()
        {
            this.mPath = string.Empty;
            this.mMultiple = string.Empty;
        }

        public UIPathAttribute(string path)
        {
            this.mPath = path;
            this.mMultiple = string.Empty;
        }

        public UIPathAttribute(string path, string multiple)
        {
            this.mPath = path;
            this.mMultiple = multiple;
        }

        public string Path
        {
            get { return this.mPath; }
        }

        public string Multiple
        {
            get { return this.mMultiple; }
        }
    }
}
