/*
 * Describes a retirement income plan: it fixes the entry ages, term limits and maturity age, lists
 * the terms a Combination may use, and turns the requested pension into a series of yearly-mode
 * policies. Compute reads the start age, end age and amount from the first CombinationDetails
 * entry and asks BestMaturityInstallment how to split the pension years into blocks. It then walks
 * from the latest policy term down to the pension start year. Each policy's maturity benefit
 * covers the pension plus the premiums of the policies already built. ProposeMinPolicy switches
 * between one installment-paying policy per block and one inflation-grown policy per year.
 * Underlying plans and the rider service are resolved from the MvvmCross container at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Entities.Riders;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Services;
using MvvmCross;

namespace TalsaRo.Core.Entities
{
	public class Retirement815: CombinationPlan
	{
		private IList<string> _highlists;
		/// <summary>
		/// Created on first read of Validator and kept for the life of this plan object.
		/// </summary>
		private EntityValidatorBase<Combination> _validator;

		#region ICombinationPlan implmenetation
		public override int Id => 2;

		public override string Name => "Happy Retirement";

		public override DateTime StartDate => new DateTime(2014, 01, 08);

		public override DateTime ApplicableFrom => new DateTime(2013, 04, 01);

		public override DateTime EndDate => DateTime.MinValue;

		public override bool MaleAllowed => true;

		public override bool FemaleAllowed => true;

		public override int MinEntryAge => 18;

		public override int MaxEntryAge => 50;

		public override bool NearBirthday=> true;

		/// <summary>
		/// The list is built on first read and the same instance is returned afterwards.
		/// </summary>
		public override IList<string> Highlights {
			get { return _highlists ?? (_highlists = new List<string>
			{
				"Tax Free Pension From Desired Age",
				"High Risk Cover From Day & continue lifelong",
				"Even after completion of policy, Risk Cover Continues lifelong",
				"No Premium Liability after Retirement",
				"Increase in Pension amount as per inflation Rate",
				"Option to take care of Medical Expenses",
				"Loan Available"
			});
			} 
		}

		/// <summary>
		/// Extends the base terms when ProposeMinPolicy is set: with a longest base term of 35, it
		/// appends 36 onward up to 35 + MAX_MATURITY_INSTALLMENT - 1. TermWithoutInstallment builds
		/// a new list on each call, so appending here changes no shared list.
		/// </summary>
		public override IList<int> Term(Combination combination)
		{
			var terms = TermWithoutInstallment(combination);

			if (terms != null && terms.Count > 0)
			{
				int maxTerm = terms.Max();

				if (combination.ProposeMinPolicy)
				{
					for (int i = 1; i < Constants.MAX_MATURITY_INSTALLMENT; i++)
					{
						terms.Add(maxTerm + i);
					}
				}
			}

			return terms;
		}

		/// <summary>
		/// Lists each term from MinTerm up that keeps maturity at or below MaturityAge and does not
		/// exceed MaxTerm. An Age outside the entry bounds gives an empty list. Example: Age 45
		/// gives 15 to 30 because 45 + 30 = 75, while Age 30 gives 15 to 35, capped by MaxTerm.
		/// </summary>
		public override IList<int> TermWithoutInstallment(Combination combination)
		{
			var terms = new List<int>();

			if (combination.Age >= MinEntryAge && combination.Age <= MaxEntryAge)
			{
				int minPensionStartAge = Math.Max(PensionStartAge(combination), combination.Age + MinTerm());
				int ageAtEntry = combination.Age;

				for (int term = MinTerm(); combination.Age + term <= MaturityAge(); term++)
				{
					if (term <= MaxTerm(combination))
					{
						terms.Add(term);
					}
				}
			}

			return terms;
		}
		


        /// <summary>
        /// Checks against Term, so the installment years added under ProposeMinPolicy also count as
        /// valid.
        /// </summary>
        public override bool IsTermValid(Combination combination, int term)
        {
            return Term(combination).IndexOf(term) >= 0;
        }

		public override int MinTerm()
		{
			// Policy must be valid for atleast 15 years, but maturity date can be less than 15 years, depending on combination.
			// Maturity age in simulator is 75.
			return 15;
		}

		public override int MaxTerm(Combination combination)
		{
			return 35;
		}

		public override int MaturityAge()
		{
			return 75;
		}

	    public override EntityValidatorBase<Combination> Validator => _validator ?? (_validator = new Retirement815Validator());

	    public override int BenefitStartAge(Combination combination)
	    {
	        return PensionStartAge(combination);
	    }

		/// <summary>
		/// This helper and the two below read only the first CombinationDetails entry and give 0
		/// when it is absent.
		/// </summary>
		private int PensionStartAge(Combination combination)
	    {
			if (combination != null)
			{
			    if (combination.CombinationDetails.Count == 0)
			    {
			        return 0;
			    }
				return combination.CombinationDetails[0].StartAge;
			}

			return 0;
	    }

		private int PensionEndAge(Combination combination)
		{
			if (combination != null)
			{
				if (combination.CombinationDetails.Count == 0)
				{
					return 0;
				}
				return combination.CombinationDetails[0].EndAge;
			}

			return 0;
		}

		private long PensionAmount(Combination combination)
		{
			if (combination != null)
			{
				if (combination.CombinationDetails.Count == 0)
				{
					return 0;
				}
				return combination.CombinationDetails[0].Amount;
			}

			return 0;
		}

		/// <summary>
		/// Terms are counted in years from entry, so pension ages are turned into years by
		/// subtracting Age.
		/// </summary>
		public override IList<PolicyDetail> Compute(Combination combination)
		{
			var policies = new List<PolicyDetail>();

			// Proposed
			int pensionStartAge = PensionStartAge(combination);
			int pensionEndAge = PensionEndAge(combination);
			long oneMonthlyExpense = PensionAmount(combination);
			int pensionStartYear =  pensionStartAge - combination.Age;
			int pensionEndYear = pensionEndAge - combination.Age;
			IPlan plan = GetPlan(combination);

			// TermWithoutInstallment must not be empty here, since Max on an empty list throws.
			// latestTerm is an age, the latest maturity age any base term allows.
			int latestTerm = TermWithoutInstallment(combination).Max() + combination.Age;

			var bestInstallments = BestMaturityInstallment(pensionStartAge, pensionEndAge, latestTerm);

			var maxTerm = pensionEndYear;
			int installment = 1;
			decimal inflationFactor = 0M;

			if (!combination.ProposeMinPolicy)
			{
				// Example: an Inflation of 6 gives a factor of 1.06; under ProposeMinPolicy the
				// factor stays 0 and is not used.
				inflationFactor = (100M + combination.Inflation) / 100M;
			}

			if (bestInstallments.Count > 0)
			{
				installment = bestInstallments[0];
			}

			// The first policy covers the last block: with an end year of 32 and an installment of
			// 5, its term is 28, so the block spans years 28 to 32.
			if (combination.ProposeMinPolicy)
			{
				maxTerm = maxTerm - (installment - 1);
			}

			decimal totalPremium = 0M;
			long maturityBenefit = 0;
			int policyIndex = 0;

			// totalPremium holds the tax-inclusive premiums of every policy already built, and
			// each new benefit adds it in.
			while (maxTerm >= pensionStartYear)
			{
				if (combination.ProposeMinPolicy)
				{
					if (installment > 1)
					{
						// When installment is 1 this branch is skipped and maturityBenefit keeps
						// its previous value, which starts at 0.
						maturityBenefit = (long)Math.Round(1000M / installment.Factor(Mode.Yly) * (oneMonthlyExpense + totalPremium), 0);
					}
				}
				else
				{
					// Example: an amount of 10000, Inflation 6 and a term two years after the
					// pension start year give round(10000 × 1.1236) = 11236, plus totalPremium.
					maturityBenefit = (long)(Math.Round(oneMonthlyExpense * Math.Pow((double)inflationFactor, maxTerm - pensionStartYear), 0) + (long)totalPremium);
				}

				var policyDetail = new PolicyDetail
				{
					Doc = combination.Doc,
					Plan = plan,
					Term = maxTerm,
					Ppt = maxTerm,
					Mode = Mode.Yly,
					Holder = combination.Holder.Member
				};

				policyDetail.Fup = policyDetail.MaxFupPossible;

				long maturityBonus;
				policyDetail.Sa = plan.Maturity2Sa(policyDetail, maturityBenefit, out maturityBonus);

                // Any exception from AddRiderDetail is discarded, so the policy is still rated and
                // added to the list.
                if (combination.IncludeDab)
				{
					var dabRider = Mvx.Resolve<IRiderService>().FindRiderById(Constants.DabRiderId);
					var dabRiderDetail = new RiderDetail
					{
						Rider = dabRider,
						Member = combination.Holder.Member,
						Term = dabRider.Term(policyDetail, combination.Holder.Member, policyDetail.Doc),
						Ppt = dabRider.Ppt(policyDetail, combination.Holder.Member, policyDetail.Doc),
						Sa = dabRider.MaxAmount(policyDetail, policies)
					};

					try
					{
						policyDetail.AddRiderDetail(dabRiderDetail);
					}
					catch
					{
						// ignored
					}
				}

				// The premium is computed after Sa and any rider are attached. Its tax-inclusive
				// amount is what later benefits include.
				policyDetail.Premium = policyDetail.Plan.Premium(policyDetail, policyDetail.Doc, 0M);
				totalPremium += policyDetail.Plan.PremiumWithServiceTax(policyDetail, policyDetail.Doc, policyDetail.Doc, policyDetail.Premium);

				if (combination.ProposeMinPolicy)
				{
					policyDetail.Installment = installment;
					policyDetail.InstallmentMode = Mode.Yly;
				}

				policyDetail.BonusRate = policyDetail.Plan.BonusRate(policyDetail, policyDetail.Doc);

				policies.Add(policyDetail);

				policyIndex++;
				// Once the installment list runs out, the last installment keeps being used.
				if (bestInstallments.Count > policyIndex)
				{
					installment = bestInstallments[policyIndex];
				}

				// Steps back by one block under ProposeMinPolicy and otherwise by one year; the
				// loop ends once the term drops below the pension start year.
				if (combination.ProposeMinPolicy)
				{
					maxTerm -= installment;
				}
				else
				{
					maxTerm--;
				}

				if (maxTerm < pensionStartYear)
				{
					break;
				}
			}
			return policies;
		}

		/// <summary>
		/// Tries block lengths from MAX_MATURITY_INSTALLMENT down to 3. For each, it cuts the years
		/// from pensionStartAge to pensionEndAge into blocks, working back from the end. The
		/// earliest block takes the remainder, and a block that would start after maxMaturityAge is
		/// lengthened to start there. The lengths, listed latest first, always sum to pensionEndAge
		/// + 1 - pensionStartAge. Example: with start 60, end 69 and maxMaturityAge 75, length 5
		/// gives [5, 5] and length 4 gives [4, 4, 2].
		/// </summary>
		public IList<int> BestMaturityInstallment(int pensionStartAge, int pensionEndAge, int maxMaturityAge)
		{
			var installments = new List<int>();
			var gaps = new List<int>();
			int maxPaymentModeFactor = Constants.MAX_MATURITY_INSTALLMENT;
			int minTotalGap = 99;
	        int minBlockCount = 99;

			for (int installment = maxPaymentModeFactor; installment > 2; installment--)
			{
				// Find ages for this installment
				var end = pensionEndAge + 1;
			    gaps.Clear();
				while (end > pensionStartAge)
				{
					var start = end - installment;
					if (start > pensionStartAge)
					{
						if (start > maxMaturityAge)
						{
							gaps.Add(installment + start - maxMaturityAge);
							start = maxMaturityAge;
						}
						else
						{
							gaps.Add(installment);
						}
					}
					else
					{
						gaps.Add(end - pensionStartAge);
					}

					end = start;
				}

				int maxGap = 0;
				// maxGap holds the largest difference between adjacent block
				// lengths.
				for (int i = 0; i <= gaps.Count - 2; i++)
				{
					if (maxGap < Math.Abs(gaps[i] - gaps[i + 1]))
					{
						maxGap = Math.Abs(gaps[i] - gaps[i + 1]);
					}
				}

				// minTotalGap keeps its starting value of 99, so a later, shorter length replaces
				// the choice whenever it needs no more blocks; in the example above, [4, 4, 2]
				// does not replace [5, 5].
				if (maxGap < minTotalGap && minBlockCount >= gaps.Count)
				{
					minBlockCount = gaps.Count;
					installments.Clear();
					installments = new List<int>(gaps);
				}
			}

			return installments;
		}

		#endregion

        #region IPlan implementation

	    public override bool DabApplicable => true;

	    /// <summary>
	    /// Reuses the policy split from Compute but resets each Sa to the plan minimum, then sums
	    /// tax-inclusive premiums with 0 passed as the premium argument.
	    /// </summary>
	    public override decimal MinPremium(Combination combination)
	    {
		    IPlan plan = GetPlan(combination);
		    decimal minPermium = 0;
		    var policies = Compute(combination);
		    if ((policies != null) && (policies.Count > 0))
		    {
			    foreach (PolicyDetail policy in policies)
			    {
				    policy.Sa = plan.MinSa(policy);
				    if (combination.IncludeDab)
				    {
					    var dabRider = Mvx.Resolve<IRiderService>().FindRiderById(Constants.DabRiderId);
					    var dabRiderDetail = new RiderDetail
					    {
						    Rider = dabRider,
						    Member = combination.Holder.Member,
						    Term = dabRider.Term(policy, combination.Holder.Member, policy.Doc),
						    Ppt = dabRider.Ppt(policy, combination.Holder.Member, policy.Doc),
						    Sa = dabRider.MaxAmount(policy, policies)
					    };
					    policy.AddRiderDetail(dabRiderDetail);
				    }


				    minPermium = minPermium + policy.Plan.PremiumWithServiceTax(policy, policy.Doc, policy.Doc, 0M);
			    }
		    }

		    return minPermium;
	    }

	    public override CombinationBasedOn BasedOn => CombinationBasedOn.Income;

	    /// <summary>
	    /// Picks the underlying plan by Doc: the one created for "815" before a fixed cutoff date,
	    /// and the one for "915" from then on.
	    /// </summary>
	    private IPlan GetPlan(Combination combination)
	    {
		    var planFactory = Mvx.IoCProvider.Resolve<IPlanFactory>();
		    if (combination.Doc.Ticks < new DateTime(2020, 2, 1).Ticks)
		    {
			    return planFactory.CreateInstance("815");
		    }
		    return planFactory.CreateInstance("915");
        }

		#endregion
	}
}
