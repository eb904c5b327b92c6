/*
 * Builds the list of allowed policy terms in years for whole-life style plans from the entry age.
 * If the age lies outside the inclusive MinEntryAge to MaxEntryAge range, the list is empty.
 */
using TalsaRo.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace TalsaRo.Core.Helpers
{
  public static class Term
  {
    /// <summary>
    /// Terms run from max(40, 80 − age) to 100 − age. Example: age 30 gives 50 to 70, and age 65
    /// gives an empty list.
    /// </summary>
    public static IList<int> WholeLife(int age, int MinEntryAge, int MaxEntryAge)
    {
      //40 to 100 or lowest poss
      var list = new List<int>();
      if (age >= MinEntryAge && age <= MaxEntryAge)
      {
        for (int i = Math.Max(40, 80 - age); i <= 100 - age; i++)
        {
          list.Add(i);
        }
      }
      return list;
    }

    /// <summary>
    /// Gives the single term 100 − age, so age 35 yields [65].
    /// </summary>
    public static IList<int> WholeLife100(int age, int MinEntryAge, int MaxEntryAge)
    {
      var list = new List<int>();

      if (age >= MinEntryAge && age <= MaxEntryAge)
      {
          list.Add(100 - age);
      }
      return list;
    }

    /// <summary>
    /// Terms run from 80 − age to 100 − age, for example 50 to 70 at age 30.
    /// </summary>
    public static IList<int> WholeLife5(int age, int MinEntryAge, int MaxEntryAge)
    {
      //80 to 100 all life
      var list = new List<int>();
      if (age >= MinEntryAge && age <= MaxEntryAge)
      {
        for (int i = 80 - age; i <= 100 - age; i++)
        {
          list.Add(i);
        }
      }
      return list;
    }
  }
}
