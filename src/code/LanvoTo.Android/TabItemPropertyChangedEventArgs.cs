/*
 * Property-change arguments that also record which tab changed, by its position. The position is
 * fixed at construction and read only afterward.
 */
using System;
using System.ComponentModel;

namespace com.lanvoto.app
{
    public class TabItemPropertyChangedEventArgs
        : PropertyChangedEventArgs
    {
        private readonly int _position;

        public int Position { get { return _position; } }

        public TabItemPropertyChangedEventArgs(int position, string propertyName)
            : base(propertyName)
        {
            _position = position;
        }
    }
}
