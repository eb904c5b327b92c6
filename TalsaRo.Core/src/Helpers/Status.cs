/*
 * Works out a policy's PolicyStatus on a given calculation date from its dates, payment counts,
 * mode and plan number, and PolicyStatusForAllPlan picks which rule set applies by plan number.
 * Each rule returns Matured or FullyPaidup when LastPaymentDate is before Fup, and Inforce when
 * calculationOn is on or before Fup. Past that point, most rules compare two spans with fixed
 * thresholds: how long premiums went unpaid (Fup to calculationOn) and how long they were paid
 * (Doc to Fup). The result is one of Inforce, Lapsed, Paidup, ExtendedClaimConcession or
 * Surrendered. The methods are static and share no state, so call order does not matter.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using System;

namespace TalsaRo.Core.Helpers
{
  public static class Status
  {
    /// <summary>
    /// Default rule for numeric plan numbers below 814. It needs three paid years from Doc to Fup,
    /// or two when Doc is before the fixed cutoff date. Five or more paid years add a concession
    /// window. Example: Doc to Fup is 6 years and calculationOn is 8 months after Fup, so
    /// totalMonths 8 ≤ 11 gives ExtendedClaimConcession. At 12 months the result becomes Paidup.
    /// </summary>
    public static PolicyStatus Common(PolicyDetail policyDetail, DateTime calculationOn)
    {
      // An Fup left at DateTime.MinValue is taken as fully paid up. This check comes before any
      // date arithmetic on Fup.
      if (policyDetail.Fup == DateTime.MinValue)
      {
        return PolicyStatus.FullyPaidup;
      }

      // A last payment before Fup means no premium is outstanding, so maturity alone decides
      // between Matured and FullyPaidup.
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;
      int yearsRequired = 3;

      // The first six months of default stay Inforce no matter how many years were paid.
      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      if (policyDetail.Doc < new DateTime(1973, 4, 1))
        yearsRequired = 2;
      else
        yearsRequired = 3;

      // Paid duration is measured from Doc to Fup. Only its whole Years count toward the
      // threshold.
      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= yearsRequired)
      {
        if (premiumDiffAge.Years >= 5)
        {
          var paidUpExtenntedClaimAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
          var totalMonths = paidUpExtenntedClaimAge.Years * 12 + paidUpExtenntedClaimAge.Months;
          if (totalMonths <= 11)
          {
            return PolicyStatus.ExtendedClaimConcession;
          }
          return PolicyStatus.Paidup;

        }
        return PolicyStatus.Paidup;
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// The in-force window depends on PremiumPaidInYears. Under two years, only the six-month
    /// window applies. From two years on, the policy stays Inforce for 36 months after Fup.
    /// </summary>
    public static PolicyStatus ThreeYear(PolicyDetail policyDetail, DateTime calculationOn)
    {
      PolicyStatus state = PolicyStatus.Inforce;
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }
      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;
      // Under two paid years: Inforce below six months of default and Lapsed after that.
      if (policyDetail.PremiumPaidInYears < 2)
      {
        if (ageInMonths < 6)
        {
          return PolicyStatus.Inforce;
        }
        return PolicyStatus.Lapsed;
      }
      else
      {
        if (ageInMonths < 36)
        {
          //less than 36 months.
          return PolicyStatus.Inforce;
        }

        // After 36 months, Doc-to-Fup years choose the result: 3 or more gives Paidup and exactly
        // 2 gives Lapsed. Under 2 years falls through to the initial Inforce value in state.
        var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
        if (premiumDiffAge.Years >= 2)
        {
          if (premiumDiffAge.Years >= 3)
          {
            return PolicyStatus.Paidup;
          }
          else
          {
            return PolicyStatus.Lapsed;
          }
        }
      }
      return state;
    }

    /// <summary>
    /// Same as ThreeYear except the long in-force window is 24 months after Fup instead of 36.
    /// </summary>
    public static PolicyStatus TwoYear(PolicyDetail policyDetail, DateTime calculationOn)
    {
      PolicyStatus state = PolicyStatus.Inforce;
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }
      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;

      if (policyDetail.PremiumPaidInYears < 2)
      {
        if (ageInMonths < 6)
        {
          return PolicyStatus.Inforce;
        }
        return PolicyStatus.Lapsed;
      }
      else
      {
        if (ageInMonths < 24)
        {
          //less than 24 months.
          return PolicyStatus.Inforce;
        }

        var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
        if (premiumDiffAge.Years >= 2)
        {
          if (premiumDiffAge.Years >= 3)
          {
            return PolicyStatus.Paidup;
          }
          else
          {
            return PolicyStatus.Lapsed;
          }
        }
      }
      return state;
    }

    /// <summary>
    /// Allows a 15-day grace from Fup, counted in whole days. Example: 16 days after Fup gives
    /// Lapsed. No paid-up outcome exists here.
    /// </summary>
    public static PolicyStatus FifteenDays(PolicyDetail policyDetail, DateTime calculationOn)
    {
      PolicyStatus state = PolicyStatus.Inforce;
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }
      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInDays = (calculationOn - policyDetail.Fup).Days;
      if (ageInDays <= 15)
      {
        return PolicyStatus.Inforce;
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// ageInDays is the total day count since Fup, not the remainder after whole months. So the
    /// policy stays Inforce at month 0 up to 31 days and at month 1 only up to 30 total days;
    /// anything later gives Lapsed.
    /// </summary>
    public static PolicyStatus OnlyOneMonth(PolicyDetail policyDetail, DateTime calculationOn)
    {
      PolicyStatus state = PolicyStatus.Inforce;
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }
      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInDays = (calculationOn - policyDetail.Fup).Days;
      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      if ((ageInMonths == 0 && ageInDays <= 31) || (ageInMonths == 1 && ageInDays <= 30))
      {
        return PolicyStatus.Inforce;
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// Like Common, but any policy that meets the paid-years threshold gets the 11-month concession
    /// window. Common limits that window to five or more paid years.
    /// </summary>
    public static PolicyStatus ExtendedClaimInThreeYear(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;

      int yearsRequired = 3;

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      if (policyDetail.Doc < new DateTime(1973, 4, 1))
        yearsRequired = 2;
      else
        yearsRequired = 3;

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= yearsRequired)
      {
        // totalMonths folds the Fup-to-calculationOn span into months. Example: 1 year 3 months
        // gives 15, which is above 11, so the result is Paidup.
        var premiumSusDiffAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
        var totalMonths = premiumSusDiffAge.Years * 12 + premiumSusDiffAge.Months;
        if (totalMonths <= 11)
        {
          return PolicyStatus.ExtendedClaimConcession;
        }
        return PolicyStatus.Paidup;
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// After six months of default, one full paid year from Doc to Fup gives Paidup and less gives
    /// Lapsed.
    /// </summary>
    public static PolicyStatus PaidupInOneYear(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);


      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= 1)
      {
        return PolicyStatus.Paidup;
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }
    /// <summary>
    /// Same as PaidupInOneYear but needs two full paid years.
    /// </summary>
    public static PolicyStatus PaidupInTwoYear(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);


      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= 2)
      {
        return PolicyStatus.Paidup;
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// Five or more paid years give ExtendedClaimConcession up to 11 months after Fup and Paidup
    /// after that. Three or four paid years give Paidup. Exactly two paid years give Paidup only
    /// when Ppt is below 10. Anything less gives Lapsed.
    /// </summary>
    public static PolicyStatus PaidUpJeevanTarun(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);


      var yearRequired = 3;
      if (premiumDiffAge.Years >= yearRequired)
      {
        if (premiumDiffAge.Years >= 5)
        {
          var premiumSusDiffAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
          var totalMonths = premiumSusDiffAge.Years * 12 + premiumSusDiffAge.Months;
          if (totalMonths <= 11)
          {
            return PolicyStatus.ExtendedClaimConcession;
          }
          return PolicyStatus.Paidup;

        }
        else
        {
          return PolicyStatus.Paidup;
        }
      }
      else
      {
        if (premiumDiffAge.Years >= 2)
        {
          // totalMonths is computed here but does not affect the result. Only Ppt decides this
          // branch.
          var premiumSusDiffAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
          var totalMonths = premiumSusDiffAge.Years * 12 + premiumSusDiffAge.Months;
          if (policyDetail.Ppt < 10)
          {
            return PolicyStatus.Paidup;
          }
          else
          {
            return PolicyStatus.Lapsed;
          }
        }
        else
        {
          return PolicyStatus.Lapsed;
        }
      }
    }

    /// <summary>
    /// Counts in whole days from Fup. The grace is 30 days plus a mode-based period of 30, or 15
    /// for MlyECS. Example: MlyECS at 44 days is Inforce and at 45 days moves on.
    /// </summary>
    public static PolicyStatus UnitLink(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInDays = (calculationOn - policyDetail.Fup).Days;

      int daysForCompulsarySurrender = 30;
      if (policyDetail.Mode == Mode.MlyECS)
      {
        daysForCompulsarySurrender = 15;
      }

      if (ageInDays < daysForCompulsarySurrender + 30)
      {
        return PolicyStatus.Inforce;
      }

      // Within five years of Doc the result is Surrendered. After that, calculationOn less than
      // two years past Fup gives ExtendedClaimConcession, and later dates give Surrendered.
      if (policyDetail.Doc.AddYears(5) >= calculationOn)
      {
        return PolicyStatus.Surrendered;
      }
      else
      {
        if (policyDetail.Fup.AddYears(2) > calculationOn)
        {
          return PolicyStatus.ExtendedClaimConcession;
        }
      }
      return PolicyStatus.Surrendered;
    }



    /// <summary>
    /// Paid years set the concession window. Three or four years give a window until Fup plus 6
    /// months, and five or more give one until Fup plus 24 months. Outside the window the result is
    /// Paidup, and under three paid years it is Lapsed.
    /// </summary>
    public static PolicyStatus BimaDiamond(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;

      int yearsRequired = 3;

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= yearsRequired)
      {
        if (premiumDiffAge.Years >= 3 && premiumDiffAge.Years < 5)
        {
          if (calculationOn < policyDetail.Fup.AddMonths(6))
            return PolicyStatus.ExtendedClaimConcession;
          return PolicyStatus.Paidup;
        }
        else if (premiumDiffAge.Years >= 5)
        {
          if (calculationOn < policyDetail.Fup.AddMonths(24))
            return PolicyStatus.ExtendedClaimConcession;
          return PolicyStatus.Paidup;
        }
        else
        {
          return PolicyStatus.Paidup;
        }
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }



    /// <summary>
    /// One paid year is enough for Paidup. With five or more paid years, the concession test uses
    /// ageInMonths from Helper.AgeInMonths rather than a CompareDates span: 11 or fewer months
    /// gives ExtendedClaimConcession.
    /// </summary>
    public static PolicyStatus JeevanShiromani(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= 1)
      {
        if (premiumDiffAge.Years >= 5)
        {
          if (ageInMonths <= 11)
          {
            return PolicyStatus.ExtendedClaimConcession;
          }
          return PolicyStatus.Paidup;
        }
        else
        {
          return PolicyStatus.Paidup;
        }
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// Three or more paid years give ExtendedClaimConcession when default is 5 months or less by
    /// CompareDates, and Paidup after that. Exactly two paid years give Inforce in that same
    /// 5-month span, then Paidup. Fewer give Lapsed.
    /// </summary>
    public static PolicyStatus PaidUpNavJeevan(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);


      var yearRequired = 3;
      if (premiumDiffAge.Years >= yearRequired)
      {

        var premiumSusDiffAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
        var totalMonths = premiumSusDiffAge.Years * 12 + premiumSusDiffAge.Months;
        if (totalMonths <= 5)
        {
          return PolicyStatus.ExtendedClaimConcession;
        }
        return PolicyStatus.Paidup;

      }
      else
      {
        if (premiumDiffAge.Years >= 2)
        {
          var premiumSusDiffAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
          var totalMonths = premiumSusDiffAge.Years * 12 + premiumSusDiffAge.Months;
          if (totalMonths <= 5)
          {
            return PolicyStatus.Inforce;
          }
          else
          {
            return PolicyStatus.Paidup;
          }
        }
        else
        {
          return PolicyStatus.Lapsed;
        }
      }
    }

    /// <summary>
    /// Unlike TwoYear, any policy stays Inforce for 24 months after Fup, whatever
    /// PremiumPaidInYears is. After that, 3 or more paid years give Paidup and exactly 2 give
    /// Lapsed. Fewer fall through to Inforce.
    /// </summary>
    public static PolicyStatus TwoYearAutoCoverForFullTerm(PolicyDetail policyDetail, DateTime calculationOn)
    {
      PolicyStatus state = PolicyStatus.Inforce;
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }
      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;

      if (ageInMonths < 24)
      {
        return PolicyStatus.Inforce;
      }


      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= 2)
      {
        if (premiumDiffAge.Years >= 3)
        {
          return PolicyStatus.Paidup;
        }
        else
        {
          return PolicyStatus.Lapsed;
        }
      }
      return state;
    }

    /// <summary>
    /// The grace is 15 days for MlyECS, SSS and Mly modes and 30 days for the rest. After the grace
    /// the policy is Lapsed until two years past Fup, and Paidup from then on.
    /// </summary>
    public static PolicyStatus FortunePlus(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInDays = (calculationOn - policyDetail.Fup).Days;

      int daysForLapse = 30;
      if (policyDetail.Mode == Mode.MlyECS || policyDetail.Mode == Mode.SSS || policyDetail.Mode == Mode.Mly)
      {
        daysForLapse = 15;
      }

      if (ageInDays < daysForLapse)
      {
        return PolicyStatus.Inforce;
      }

      if (policyDetail.Fup.AddYears(2) > calculationOn)
      {
        return PolicyStatus.Lapsed;
      }
      return PolicyStatus.Paidup;
    }

    /// <summary>
    /// Inforce until six calendar months after Fup, then Lapsed. Paid duration is not consulted.
    /// </summary>
    public static PolicyStatus FuturePlus(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInDays = (calculationOn - policyDetail.Fup).Days;

      if (policyDetail.Fup.AddMonths(6) > calculationOn)
      {
        return PolicyStatus.Inforce;
      }

      return PolicyStatus.Lapsed;
    }

    /// <summary>
    /// Derives a date from the holder's age at Doc (age from Holder.Dob to Doc) and lapses any
    /// policy whose calculation date is still before it.
    /// </summary>
    public static PolicyStatus JeevanKishore(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      int age = Helper.Age(false, policyDetail.Holder.Dob, policyDetail.Doc);
      DateTime maturityDate = policyDetail.Doc;

      // Example: age 3 gives Doc plus 4 years. Ages 5 to 10 add 2 years, age 11 adds 1, and age 12
      // or over keeps Doc. An age of 0 or below matches no branch and also keeps Doc.
      if (age >= 1 && age <= 4)
      {
        maturityDate = policyDetail.Doc.AddYears(7 - age);
      }
      else if (age >= 5 && age <= 10)
      {
        maturityDate = policyDetail.Doc.AddYears(2);
      }
      else if (age == 11)
      {
        maturityDate = policyDetail.Doc.AddYears(1);
      }
      else if (age >= 12)
      {
        maturityDate = policyDetail.Doc;
      }

      // Before the age-derived date this branch returns Lapsed whenever ageInMonths is 6 or more.
      // The earlier guard already returns for under 6, so later dates go to the paid-years rule.
      if (maturityDate > calculationOn)
      {
        if (ageInMonths >= 6)
        {
          return PolicyStatus.Lapsed;
        }
        return PolicyStatus.Inforce;
      }

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      int yearsRequired = 3;

      // Once past the derived date, the rules match Common without the cutoff: three paid years
      // for Paidup, plus the 11-month concession for five or more.
      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= yearsRequired)
      {
        if (premiumDiffAge.Years >= 5)
        {
          var premiumSusDiffAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
          var totalMonths = premiumSusDiffAge.Years * 12 + premiumSusDiffAge.Months;
          if (totalMonths <= 11)
          {
            return PolicyStatus.ExtendedClaimConcession;
          }
          return PolicyStatus.Paidup;

        }
        else
        {
          return PolicyStatus.Paidup;
        }

      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// Three or more paid years keep the policy Inforce, not in concession, for up to 11 months
    /// after Fup and make it Paidup after that. Fewer paid years give Lapsed after the six-month
    /// window.
    /// </summary>
    public static PolicyStatus JeevanSaral(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;

      int yearsRequired = 3;

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      yearsRequired = 3;

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= yearsRequired)
      {
        var premiumSusDiffAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
        var totalMonths = premiumSusDiffAge.Years * 12 + premiumSusDiffAge.Months;
        if (totalMonths <= 11)
        {
          return PolicyStatus.Inforce;
        }
        else
        {
          return PolicyStatus.Paidup;
        }
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// Routes a policy to a rule by PlanNo string. The listed groups are checked in order and the
    /// first match wins. Numeric plans of 814 or more use the policy's own Status method, and other
    /// numeric plans use Common. A non-numeric PlanNo returns Unknown.
    /// </summary>
    public static PolicyStatus PolicyStatusForAllPlan(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (Helper.In(policyDetail.PlanNo, new[] { "174", "179", "184", "185" }))
        return TwoYearAutoCoverForFullTerm(policyDetail, calculationOn);

      if (Helper.In(policyDetail.PlanNo, new[] { "187", "188", "193", "194" }))
        return FortunePlus(policyDetail, calculationOn);

      if (policyDetail.PlanNo == "153")
        return FifteenDays(policyDetail, calculationOn);

      if (policyDetail.PlanNo == "172")
        return FuturePlus(policyDetail, calculationOn);

      if (Helper.In(policyDetail.PlanNo, new[] { "91", "128", "160", "192" }))
        return ThreeYear(policyDetail, calculationOn);

      if (Helper.In(policyDetail.PlanNo, new[] { "102", "109", "113" }))
        return JeevanKishore(policyDetail, calculationOn);

      if (Helper.In(policyDetail.PlanNo, new[] { "165" }))
        return JeevanKishore(policyDetail, calculationOn);


      int iPlan = 0;
      // int.TryParse returns false for null, empty or non-numeric text, so such plan numbers reach
      // Unknown instead of throwing here.
      if (int.TryParse(policyDetail.PlanNo, out iPlan))
      {
        if (iPlan >= 814)
          return policyDetail.Status(calculationOn);

        return Common(policyDetail, calculationOn);
      }

      return PolicyStatus.Unknown;
    }

    /// <summary>
    /// Same shape as Common, but two paid years are enough, there is no Doc cutoff, and there is no
    /// MinValue check on Fup.
    /// </summary>
    public static PolicyStatus Common914(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      var ageInMonths = Helper.AgeInMonths(false, policyDetail.Fup, calculationOn);
      var ageInDays = (calculationOn - policyDetail.Fup.AddMonths(ageInMonths)).Days;
      int yearsRequired = 2;

      if (ageInMonths < 6)
      {
        return PolicyStatus.Inforce;
      }

      var premiumDiffAge = DateTimeSpan.CompareDates(policyDetail.Doc, policyDetail.Fup);
      if (premiumDiffAge.Years >= yearsRequired)
      {
        if (premiumDiffAge.Years >= 5)
        {
          var paidUpExtenntedClaimAge = DateTimeSpan.CompareDates(policyDetail.Fup, calculationOn);
          var totalMonths = paidUpExtenntedClaimAge.Years * 12 + paidUpExtenntedClaimAge.Months;
          if (totalMonths <= 11)
          {
            return PolicyStatus.ExtendedClaimConcession;
          }
          return PolicyStatus.Paidup;

        }
        else
        {
          return PolicyStatus.Paidup;
        }
      }
      else
      {
        return PolicyStatus.Lapsed;
      }
    }

    /// <summary>
    /// The grace is 30 days past Fup, or 15 for MlyECS. After that the plan's CompulsorySurrender
    /// check chooses between Lapsed and Surrendered. Plan must implement IUnitLink, or the as-cast
    /// yields null and the call throws.
    /// </summary>
    public static PolicyStatus NewEndowmentPlus935(PolicyDetail policyDetail, DateTime calculationOn)
    {
      if (policyDetail.LastPaymentDate < policyDetail.Fup)
      {
        if (policyDetail.MaturityDate <= calculationOn) return PolicyStatus.Matured;
        return PolicyStatus.FullyPaidup;
      }

      if (calculationOn <= policyDetail.Fup) return PolicyStatus.Inforce;

      int daysForCompulsarySurrender = 30;
      if (policyDetail.Mode == Mode.MlyECS)
      {
        daysForCompulsarySurrender = 15;
      }

      if (policyDetail.Fup.AddDays(daysForCompulsarySurrender) > calculationOn)
      {
        return PolicyStatus.Inforce;
      }

      if (!(policyDetail.Plan as IUnitLink).CompulsorySurrender(policyDetail, calculationOn))
      {
        return PolicyStatus.Lapsed;
      }

      return PolicyStatus.Surrendered;
    }

  }
}
