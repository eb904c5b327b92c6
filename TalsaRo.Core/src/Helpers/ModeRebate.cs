/*
 * Maps a policy's payment mode to a signed decimal fraction, with one static method per rate
 * table. Each method starts from 0 and returns 0 when the policy detail is null or its Mode has no
 * case. Otherwise it picks a fixed fraction by Mode. Some tables give Yly and Hly negative values
 * and Mly a positive one. No method keeps state, so calls may come in any order. Callers choose
 * the table and apply the result.
 */
using System;
using TalsaRo.Core.Entities;

namespace TalsaRo.Core.Helpers
{
    public static class ModeRebate
    {

        /// <summary>
        /// Base table: Yly gives -0.03, Hly -0.015 and Mly 0.05. Any other Mode, such as Qly,
        /// MlyECS or SSS, returns 0.
        /// </summary>
        public static decimal Common(PolicyDetail policyDetail, DateTime calculationOn)
        {
            // Starting at 0 makes 0 the result for a null policy and for any Mode the switch below
            // does not list.
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                switch (policyDetail.Mode)
                {
                    case Mode.Yly:
                        // The double literal is cast to decimal, which rounds to 15 significant
                        // digits, so -0.03 arrives as exactly -0.03m rather than a binary
                        // approximation.
                        rebatePercent = (decimal)-0.03;
                        break;
                    case Mode.Hly:
                        rebatePercent = (decimal)-0.015;
                        break;
                    case Mode.Mly:
                        rebatePercent = (decimal)0.05;
                        break;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Same shape as Common, but with smaller Yly and Hly magnitudes (-0.02 and -0.01). Mly
        /// stays at 0.05.
        /// </summary>
        public static decimal TwoOne(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                switch (policyDetail.Mode)
                {
                    case Mode.Yly:
                        rebatePercent = (decimal)-0.02;
                        break;
                    case Mode.Hly:
                        rebatePercent = (decimal)-0.01;
                        break;
                    case Mode.Mly:
                        rebatePercent = (decimal)0.05;
                        break;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Differs from TwoOne only in the Mly value, 0.03 instead of 0.05.
        /// </summary>
        public static decimal TwoOneMlyThree(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                switch (policyDetail.Mode)
                {
                    case Mode.Yly:
                        rebatePercent = (decimal)-0.02;
                        break;
                    case Mode.Hly:
                        rebatePercent = (decimal)-0.01;
                        break;
                    case Mode.Mly:
                        rebatePercent = (decimal)0.03;
                        break;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Only Yly changes the result, giving -0.01. Every other mode, including Hly and Mly,
        /// yields 0.
        /// </summary>
        public static decimal AnmolJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Mode == Mode.Yly)
                {
                    rebatePercent = (decimal)-0.01;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Yly and the default branch both set 0, so Hly with 0.02 is the only mode that yields a
        /// nonzero value. A null policy also returns 0 without reaching the switch.
        /// </summary>
        public static decimal AnmolJeevan2(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                switch (policyDetail.Mode)
                {
                    case Mode.Yly:
                        rebatePercent = 0;
                        break;
                    case Mode.Hly:
                        rebatePercent = (decimal)0.02;
                        break;
                    default:
                        rebatePercent = 0.0m;
                        break;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Only MlyECS earns 0.03 here. Plain Mly falls into the default branch and returns 0,
        /// unlike the Mly cases in Common and TwoOne.
        /// </summary>
        public static decimal SaralJeevanBima(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                switch (policyDetail.Mode)
                {
                    case Mode.Yly:
                        rebatePercent = 0;
                        break;
                    case Mode.Hly:
                        rebatePercent = (decimal)0.02;
                        break;
                    case Mode.MlyECS:
                        rebatePercent = (decimal)0.03;
                        break;
                    default:
                        rebatePercent = 0.0m;
                        break;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Only Yly changes the result, giving -0.02. Hly and Mly return 0 here, not the values
        /// Common and TwoOne give them.
        /// </summary>
        public static decimal JeevanTarang(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Mode == Mode.Yly)
                {
                    rebatePercent = (decimal)-0.02;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Only Hly gives a nonzero value, 0.02. A Yly policy gets 0 here rather than a negative
        /// value.
        /// </summary>
        public static decimal AmulyaJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Mode == Mode.Hly)
                {
                    rebatePercent = (decimal)0.02;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Same result as AmulyaJeevan: 0.02 for Hly and 0 for every other mode.
        /// </summary>
        public static decimal CancerCover(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                if (policyDetail.Mode == Mode.Hly)
                {
                    rebatePercent = (decimal)0.02;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// There is no Yly or Mly case, so those return 0. Hly, Qly, MlyECS and SSS get 0.02, 0.03,
        /// 0.035 and 0.035, with MlyECS and SSS sharing one rate.
        /// </summary>
        public static decimal NavJeevan(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                switch (policyDetail.Mode)
                {
                    case Mode.Hly:
                        rebatePercent = (decimal)0.02;
                        break;
                    case Mode.Qly:
                        rebatePercent = (decimal)0.03;
                        break;
                    case Mode.MlyECS:
                        rebatePercent = (decimal)0.035;
                        break;
                    case Mode.SSS:
                        rebatePercent = (decimal)0.035;
                        break;
                }
            }

            return rebatePercent;
        }

        /// <summary>
        /// Covers the same four modes as NavJeevan, each half a point lower. Hly gets 0.015, Qly
        /// 0.025, and MlyECS and SSS 0.03, so 0.035 - 0.005 = 0.03.
        /// </summary>
        public static decimal BachatPlus(PolicyDetail policyDetail, DateTime calculationOn)
        {
            decimal rebatePercent = 0;

            if (policyDetail != null)
            {
                switch (policyDetail.Mode)
                {
                    case Mode.Hly:
                        rebatePercent = (decimal)0.015;
                        break;
                    case Mode.Qly:
                        rebatePercent = (decimal)0.025;
                        break;
                    case Mode.MlyECS:
                        rebatePercent = (decimal)0.03;
                        break;
                    case Mode.SSS:
                        rebatePercent = (decimal)0.03;
                        break;
                }
            }

            return rebatePercent;
        }



    }
}
