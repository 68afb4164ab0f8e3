/*
 * Holds a name, an amount, a ptr value and an ItemHelperType for one payment line, as collected in
 * PaymentItemHelperCollection. Tag gives fixed labels for ptr 1, 2 and 3 only when the type is
 * PaymentsByGroupId. For any other type or ptr value it returns the name unchanged.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class PaymentItemHelper
    {
        private String name;
        
        private decimal amount;
        
        private int ptr;

        private ItemHelperType type;

        internal PaymentItemHelper(String name, decimal amount, int ptr, ItemHelperType type)
        {
            this.name = name;
            this.amount = amount;
            this.ptr = ptr;
            this.type = type;
        }


        internal String Name
        {
            get
            {
                return this.name;
            }
        }

        internal decimal Amount
        {
            get
            {
                return this.amount;
            }
        }

        internal int Ptr
        {
            get
            {
                return this.ptr;
            }
        }

        internal String Tag
        {
            get 
            { 
              // For example, ptr 2 with PaymentsByGroupId gives "Cekovi", while ptr 2 with another
              // type, or ptr 4 with this type, gives Name.
              if (this.type == ItemHelperType.PaymentsByGroupId)
              {
                if(this.ptr==1)
                {
                  return "Gotovina";
                }
                else if (this.ptr==2)
                {
                  return "Cekovi";
                }
                else if (this.ptr==3)
                {
                  return "Platne kartice";
                }
              }
              return this.name;
            }
        }
    }
}
