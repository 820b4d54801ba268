/*
 * Plain data holder for a country; the constructor sets the name and EU code to empty strings,
 * never null.
 */
using System;

namespace zensatia
{
    public class Panstwo
    {
        public int ID { get; set; }

        public String Nazwa { get; set; }

        public String KodUE { get; set; }

        public Boolean CzlonekEU { get; set; }

        public Panstwo()
        {
            Nazwa = "";
            KodUE = "";
        }
    }
}
