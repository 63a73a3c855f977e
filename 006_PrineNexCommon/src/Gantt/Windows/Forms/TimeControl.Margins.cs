using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    public partial class TimeControl
    {
        /// <summary>
        /// Represents the margins for a time visualisation control.
        /// </summary>
        public class Margins : ICloneable
	    {
            internal Margins(TimeControl control)
            {
                _owner = control;
                _all = true;
                _left = _right = _top = _bottom = 0;
            }

            /// <summary>
            /// Determines if the specified values are equal to this one.
            /// </summary>
            /// <param name="o"></param>
            /// <returns></returns>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#")]
            public override bool Equals(Object o)
            {
                Margins m = o as Margins;
                if ( m == null) return false;
                // The _all flag is not compared, so a uniform margin equals the same values set
                // side by side.
                return ( m._top == _top && m._left == _left && m._bottom == _bottom && m._right == _right );
            }
            /// <summary>
            /// Returns a hascode.
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Creates a memberwise copy.
            /// </summary>
            Object ICloneable.Clone()
            {
                // The clone keeps the same owner, so changing it still notifies the original
                // control.
                return new Margins(_owner) { _all = this._all, _bottom = this._bottom, _top = this._top, _left = this._left, _right = this._right };
            }

            /// <summary>
            /// Returns an empty string.
            /// </summary>
            /// <returns></returns>
            public override String ToString()
            {
                return string.Empty;
            }

            private void OnTimeMarginsChanged()
            {
                _owner.OnTimeRectangleChanged(EventArgs.Empty);
                _owner.InternalInvalidate();
            }


            /// <summary>
            /// Represents the all operator for margins setting and getting, reset it to zero to clear.
            /// </summary>
            [
            Description("The left, right, top and bottom margins."),
            RefreshProperties(RefreshProperties.All),
            NotifyParentProperty(true)
            ]
            public int All 
            {
                get
                {
                    // All reports a value only while the four margins are set together; after any
                    // individual setter it reads 0.
                    return (_all == true ? _top : 0);
                }
                set
                {
                    //When designer constructing designable components, it calls initialization managers to call all property setters of enclosing
                    //component, including its members, which in turn need initialization, they are in fact initialized as empty field initializer 
                    //don't cover all properties!
                    //http://forums.asp.net/p/977744/1683386.aspx#1683386   here's details of initialization process 
                    //We should skip default property setter value while parent is Initializing, because initialization process will replace all properties
                    //anyway, and we should suppress all default value set so that no recalculation is needed.
                    if (_owner.IsInitializing && value == 0)
                        return;
                    // Resets all sides whenever All mode was off, even if the top already equals
                    // the value, so the sides become uniform again.
                    if (!_all || _top != value)
                    {
                        _all = true;
                        _bottom = value;
                        _right = value;
                        _left = value;
                        _top = value;
                        OnTimeMarginsChanged();
                    }
                }
            }
                    
            private bool ShouldSerializeAll()
            {
                // In All mode only All is serialized, and only when it is nonzero; the side
                // properties serialize only outside All mode.
                return (_all == false ? false : _top != 0);
            }
            private void ResetAll()
            {
                this.All = 0;
            }

            /// <summary>
            /// Represents the bottom operator for margins setting and getting, reset it to zero to clear.
            /// </summary>
            [
            Description("The bottom margin."),
            RefreshProperties(RefreshProperties.All),
            NotifyParentProperty(true)
            ]
            public int Bottom
            {
                get
                {
                    return _bottom;
                }
                set
                {
                    // During initialization, assigning the value already given to all sides is
                    // skipped so All mode is not dropped by redundant setters.
                    if (_owner.IsInitializing && _all && value == All)
                        return;
                    // Setting a single side always leaves All mode, even when the value is
                    // unchanged, so serialization switches to per-side values.
                    if (_all || _bottom != value)
                    {
                        _all = false;
                        _bottom = value;
                        OnTimeMarginsChanged();
                    }
                }
            }
                    
            private bool ShouldSerializeBottom()
            {
                return ( _all == true ? false : _bottom != 0 );
            }
            private void ResetBottom()
            {
                this.Bottom = 0;
            }

            /// <summary>
            /// Represents the top operator for margins setting and getting, reset it to zero to clear.
            /// </summary>
            [
            RefreshProperties(RefreshProperties.All),
            Description("The top margin."),
            NotifyParentProperty(true)
            ]
            public int Top 
            {
                get
                {
                    return _top;
                }
                set
                {
                    if (_owner.IsInitializing && _all && value == All)
                        return;
                    if (_all || _top != value)
                    {
                        _all = false;
                        _top = value;
                        OnTimeMarginsChanged();
                    }
                }
            }
                    
            private bool ShouldSerializeTop()
            {
                return ( _all == true ? false : _top != 0 );
            }
            private void ResetTop()
            {
                this.Top = 0;
            }

            /// <summary>
            /// Represents the left operator for margins setting and getting, reset it to zero to clear.
            /// </summary>
            [
            Description("The left margin."),
            RefreshProperties(RefreshProperties.All),
            NotifyParentProperty(true)
            ]
            public int Left 
            {
                get
                {
                    return _left;
                }
                set
                {
                    if (_owner.IsInitializing && _all && value == All)
                        return;
                    if (_all || _left != value)
                    {
                        _all = false;
                        _left = value;
                        OnTimeMarginsChanged();
                    }
                }
            }
                    
            private bool ShouldSerializeLeft()
            {
                return ( _all == true ? false : _left != 0 );
            }
            private void ResetLeft()
            {
                this.Left = 0;
            }

            /// <summary>
            /// Represents the right operator for margins setting and getting, reset it to zero to clear.
            /// </summary>
            [
            RefreshProperties(RefreshProperties.All),
            Description("The right margin."),
            NotifyParentProperty(true)
            ]
            public int Right 
            {
                get
                {
                    return _right;
                }
                set
                {
                    //When designer constructing designable components, it calls initialization managers to call all property setters of enclosing
                    //component, including its members, which in turn need initialization, they are in fact initialized as empty field initializer 
                    //don't cover all properties!
                    //http://forums.asp.net/p/977744/1683386.aspx#1683386   here's details of initialization process 
                    //We should skip default property setter value while parent is Initializing, because initialization process will replace all properties
                    //anyway, and we should suppress all default value set so that no recalculation is needed.
                    if (_owner.IsInitializing && _all && value == All)
                        return;
                    if (_all || _right != value)
                    {
                        _all = false;
                        _right = value;
                        OnTimeMarginsChanged();
                    }
                }
            }
                    
            private bool ShouldSerializeRight()
            {
                return ( _all == true ? false : _right != 0);
            }
            private void ResetRight()
            {
                this.Right = 0;
            }
            
            /// <summary>
            /// A higher performance way to set up margins for the control.
            /// </summary>
            public void SetMargins(int left, int right, int top, int bottom)
            {
                // Assigns all four sides with one layout recomputation instead of one per side
                // setter.
                _all = false;
                _left = left;
                _right = right;
                _top = top;
                _bottom = bottom;
                OnTimeMarginsChanged();
            }

            private bool _all;
            private int _bottom, _top, _left, _right ;
            private TimeControl _owner;
	    }
    }
}
