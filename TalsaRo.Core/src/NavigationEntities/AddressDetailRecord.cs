/*
 * Holds one address with an untyped Id, a Selection flag, area text and a DefaultAddress flag.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class AddressDetailRecord
    {
        public Object Id { get; set; }
        public bool Selection { get; set; }
        public string Address { get; set; }
        public string Area { get; set; }
        public bool DefaultAddress { get; set; }
    }
}
