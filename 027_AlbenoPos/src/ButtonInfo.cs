/*
 * Pairs a number stored as Ptr and a click handler, both fixed at construction, with a Push
 * control and a Coordinate position that start unset and can be assigned later.
 */
using System;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos
{
    internal class ButtonInfo
    {
        readonly int ptr;

        readonly EventHandler handler;

        /// <summary>
        /// Assigned after construction. AdditionalButtonsController.GetButton returns whatever
        /// value is held here.
        /// </summary>
        Push push;

        Coordinate position;

        public ButtonInfo(int ptr, EventHandler handler)
        {
            this.ptr = ptr;
            this.handler = handler;
        }

        public int Ptr
        {
            get { return ptr; }
        }

        public EventHandler Handler
        {
            get { return handler; }
        }

        public Push Push
        {
            get { return push; }
            set { push = value; }
        }

        public Coordinate Position
        {
            get { return position; }
            set { position = value; }
        }
    }
}
