/*
 * Maps a Combination aggregate to SQLite tables and back. The tables are a Combination header row,
 * CombinationMember rows, CombinationDetail rows, and CombinationPlan rows that each own
 * CombinationPlanMember and CombinationPlanRider rows. FindById rebuilds the whole aggregate,
 * loading each plan through FindPolicyDetailById and resolving members, riders, plans and
 * promotional SMS through the injected services and factories. FindAll returns only header data
 * for a paged list. New items take their number from the COMBINATION counter row. Updates rewrite
 * the header and replace every child row by deleting and then inserting.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.DTO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers.Enums;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalsaRo.Core.Repositories
{
	public class CombinationRepository : SqliteBaseRepository<Combination>, ICombinationRepository
	{
        private IIdGeneratorService _idGeneratorService;
        private IMemberService _memberService;
        private readonly IPlanFactory _planFactory;
        private readonly IRiderService _riderService;
        /// <summary>
        /// Turns the stored CombinationPlanId back into a plan object after it is cast to
        /// CombinationType.
        /// </summary>
        private readonly ICombinationPlanFactory _combinationPlanFactory;
        private readonly IPromotionalSmsService _promotionalSmsService;

        public CombinationRepository(IUnitOfWork unitOfWork, IIdGeneratorService idGeneratorService, IMemberService memberService, IPlanFactory planFactory, IRiderService riderService, IPromotionalSmsService promotionalSmsService, ICombinationPlanFactory combinationPlanFactory)
            : base(unitOfWork)
		{
            _idGeneratorService = idGeneratorService;
            _memberService = memberService;
            _planFactory = planFactory;
            _riderService = riderService;
            _promotionalSmsService = promotionalSmsService;
            _combinationPlanFactory = combinationPlanFactory;
        }

        /// <summary>
        /// Ids are stored as Guid text, so the key is compared as its string form. Returns null
        /// when no header row matches. Otherwise it fills members, details and plans in turn, with
        /// one member-service lookup for every row that references a member.
        /// </summary>
        public override Combination FindById(object key)
        {
            Combination entity = null;

            string keyValue = key.ToString();
            var dto = Db.Table<CombinationDto>().Where(x => x.Id == keyValue).FirstOrDefault();
            if (dto != null)
            {
                entity = new Combination(new Guid(dto.Id))
                {
                    No = dto.No,
                    Doc = dto.Date,
                    PolicyMember = _memberService.FindById(dto.MemberId),
                    CombinationPlan = _combinationPlanFactory.CreateInstance((CombinationType)dto.CombinationPlanId),
                    IncludeDab = dto.IncludeDab,
                    Inflation = dto.Inflation,
                    ProposeMinPolicy = dto.ProposeMinPolicy,
                    Sa = dto.Sa
                };

                // An id of 0 or less means no SMS is linked, so PromotionalSms is not assigned.
                if (dto.PromotionalSmsId > 0)
                {
                    entity.PromotionalSms = _promotionalSmsService.FindById(dto.PromotionalSmsId);
                }

                var members = Db.Table<CombinationMemberDto>().Where(x => x.CombinationId == keyValue).ToList();
                foreach (var member in members)
                {
                    entity.Members.Add(new CombinationMember(new Guid(member.Id))
                    {
                        MemberType = (MemberType)member.MemberType,
                        Member = _memberService.FindById(member.MemberId),
                        IncomeTaxRate = member.IncomeTaxRate,
                        MinRiskCover = member.MinRiskCover
                    });
                }

                var details = Db.Table<CombinationDetailDto>().Where(x => x.CombinationId == keyValue).ToList();
                foreach (var detail in details)
                {
                    entity.CombinationDetails.Add(new CombinationDetail(new Guid(detail.Id))
                    {
                        PolicyMember = _memberService.FindById(detail.MemberId),
                        BenefitType = detail.BenefitType,
                        StartAge = detail.StartAge,
                        EndAge = detail.EndAge,
                        PaymentType = detail.PaymentType,
                        Amount = (long)detail.Amount,
                        IncreaseWithInflation = detail.IncreaseWithInflation
                    });
                }

                // Each plan row is reloaded in full by FindPolicyDetailById, which runs its own
                // queries for that plan's members and riders.
                var plans = Db.Table<CombinationPlanDto>().Where(x => x.CombinationId == keyValue).ToList();
                foreach (var combinationPlan in plans)
				{
					PolicyDetail policyDetail = FindPolicyDetailById(combinationPlan.Id);
					entity.Plans.Add(policyDetail);
				}
			}

			return entity;
		}

		/// <summary>
		/// whereSql and orderBySql are raw SQL fragments spliced into the text. pageIndex is
		/// zero-based, so pageSize 20 with pageIndex 2 gives Limit 20 Offset 40.
		/// </summary>
		public override IList<Combination> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
		{
			string select = BasicSql();
			var sql = new System.Text.StringBuilder(select);

			//ex: whereSql = "Contrac.Principal.Name Like ?"
			string where = " Where ";
			// The match ignores case. BasicSql has no Where of its own here, so the first filter
			// is introduced with Where.
			if (select.IndexOf(where, StringComparison.OrdinalIgnoreCase) >= 0)
			{
				// If basic sql with where clause already, add AND
				where = " And ";
			}
			if (!string.IsNullOrWhiteSpace(whereSql))
			{
				sql.AppendLine(where + " " + whereSql);
			}

			if (string.IsNullOrWhiteSpace(orderBySql))
			{
				// By default the most recently modified combinations come first, and ties are
				// broken by higher number first.
				sql.AppendLine(" Order By Combination.ModifiedOn Desc, Combination.No Desc ");
			}
			else
			{
				sql.AppendLine(" Order By " + orderBySql + " ");
			}

			sql.AppendLine(" " + string.Format("Limit {0} Offset {1} ", pageSize, pageIndex * pageSize));

			var result = new List<Combination>();
			// BasicSql selects no gender column, so each list member's gender is read from the
			// member record.
			var data = Db.Query<CombinationListDto>(sql.ToString()).ToList();
			// Each row yields a light Combination with only header fields and the holder. Members,
			// details and plans are not loaded.
			foreach (var dto in data)
			{
				result.Add(new Combination(new Guid(dto.Id))
				{
					No = dto.No,
					Doc = dto.Date,
                    PromotionalSms = dto.PromotionalSmsId > 0 ? _promotionalSmsService.FindById(dto.PromotionalSmsId) : null,
                    PolicyMember = new Member(new Guid(dto.MemberId))
					{
						Name = dto.Name,
						Title = dto.Title,
						PrintName = dto.PrintName,
						Dob = dto.Dob,
						Gender = _memberService.FindById(dto.MemberId).Gender
					}
				});
			}

			return result;
		}

		/// <summary>
		/// Inner joins drop any combination whose member lacks a Person or Member row. The selected
		/// column names must match CombinationListDto properties for Db.Query to fill them.
		/// </summary>
		protected override string BasicSql()
		{
			var builder = new StringBuilder();
			builder.AppendLine("Select Combination.Id, Combination.No, Combination.Date, Combination.MemberId, ");
			builder.AppendLine("       Person.Name, Person.Title, Person.PrintName, Member.Dob, Combination.Sa, ");
			builder.AppendLine("       Combination.PromotionalSmsId ");
			builder.AppendLine("  From Combination ");
			builder.AppendLine("  Join Person On Combination.MemberId = Person.Id ");
			builder.AppendLine("  Join Member On Person.Id = Member.Id ");

			return builder.ToString();
		}

		/// <summary>
		/// The new combination takes the current LastNo, and the counter moves on by one. For
		/// example, LastNo 41 gives No 41 and stores LastNo 42, with LastTempNo also 42. If no
		/// counter row exists for the book type, noGen is null and reading LastNo throws.
		/// </summary>
		protected override void PersistNewItem(Combination item)
		{
			string bookType = BookType.COMBINATION.ToString();
			var noGen = Db.Table<NoGeneratorDto>().Where(x => x.BookType == bookType).FirstOrDefault();
			int newNo = noGen.LastNo;
			noGen.LastNo = noGen.LastNo + 1;
			noGen.LastTempNo = noGen.LastNo;
			Db.Update(noGen);

			var dto = new CombinationDto
			{
				Id = item.Id.ToString(),
				No = newNo,
				Date = item.Doc,
				MemberId = item.Holder.Member.Id.ToString(),
				CombinationPlanId = item.CombinationPlan.Id,
				IncludeDab = item.IncludeDab,
				Inflation = item.ProposeMinPolicy ? 0 : item.Inflation,
				ProposeMinPolicy = item.ProposeMinPolicy,
				Sa = item.Sa,
				ModifiedOn = DateTime.Now
			};

			if (item.PromotionalSms != null)
			{
				// The SMS id is narrowed to int for storage.
				dto.PromotionalSmsId = (int)item.PromotionalSms.Id;
			}

			Db.Insert(dto);

			// Child rows are written after the header row is inserted.
			InsertDetailRecords(item);
		}

		/// <summary>
		/// Keeps the existing No. A fresh ModifiedOn moves the item to the top of FindAll's default
		/// order. Child rows are replaced wholesale, so children removed from the aggregate
		/// disappear and the current ones are inserted again under their own ids.
		/// </summary>
		protected override void PersistUpdatedItem(Combination item)
		{
			var dto = new CombinationDto
			{
				Id = item.Id.ToString(),
				No = item.No,
				Date = item.Doc,
				MemberId = item.Holder.Member.Id.ToString(),
				CombinationPlanId = item.CombinationPlan.Id,
				IncludeDab = item.IncludeDab,
				Inflation = item.ProposeMinPolicy ? 0 : item.Inflation,
				ProposeMinPolicy = item.ProposeMinPolicy,
				Sa = item.Sa,
				ModifiedOn = DateTime.Now
			};

			// Without an SMS, PromotionalSmsId keeps its default, and the update overwrites any
			// link stored before.
			if (item.PromotionalSms != null)
			{
				dto.PromotionalSmsId = (int)item.PromotionalSms.Id;
			}

			Db.Update(dto);

			DeleteDetailRecords(item);
			InsertDetailRecords(item);
		}

		/// <summary>
		/// Children are removed before the header. Db.Delete matches on the primary key, so the Id
		/// is what selects the header row.
		/// </summary>
		protected override void PersistDeletedItem(Combination item)
		{
			DeleteDetailRecords(item);

			var dto = new CombinationDto
			{
				Id = item.Id.ToString(),
				No = item.No,
				Date = item.Doc,
				MemberId = item.PolicyMember.Id.ToString(),
				ModifiedOn = DateTime.Now
			};

			Db.Delete(dto);
		}

		/// <summary>
		/// Builds DTO lists from the aggregate, then inserts them in this order: members, details,
		/// plans, plan members, riders. MaturityAmount, Annuity, Nco, ExtraPremium and ClassType
		/// are written as fixed zeros rather than taken from the plan.
		/// </summary>
		private void InsertDetailRecords(Combination item)
		{
			var members = new List<CombinationMemberDto>();
			var details = new List<CombinationDetailDto>();
			var plans = new List<CombinationPlanDto>();
			var riders = new List<CombinationPlanRiderDto>();
			var policyMembers = new List<CombinationPlanMemberDto>();

			foreach (var member in item.Members)
			{
				members.Add(new CombinationMemberDto
				{
					Id = member.Id.ToString(),
					CombinationId = item.Id.ToString(),
					MemberId = member.Member.Id.ToString(),
					MemberType = (int)member.MemberType,
					MinRiskCover = member.MinRiskCover,
					IncomeTaxRate = member.IncomeTaxRate
				});
			}

			foreach (var detail in item.CombinationDetails)
			{
				details.Add(new CombinationDetailDto
				{
					Id = detail.Id.ToString(),
					CombinationId = item.Id.ToString(),
					MemberId = detail.PolicyMember.Id.ToString(),
					BenefitType = detail.BenefitType,
					StartAge = detail.StartAge,
					EndAge = detail.EndAge,
					Amount = detail.Amount,
					PaymentType = detail.PaymentType,
					IncreaseWithInflation = detail.IncreaseWithInflation
				});
			}

			foreach (var plan in item.Plans)
			{
				plans.Add(new CombinationPlanDto
				{
					Id = plan.Id.ToString(),
					CombinationId = item.Id.ToString(),
					Doc = plan.Doc,
					PlanId = plan.Plan.Id,
					Term = plan.Term,
					Ppt = plan.Ppt,
					Sa = plan.Sa,
					Mode = (int)plan.Mode,
					Premium = plan.Premium,
					BonusRate = plan.BonusRate,
					BonusIncreaseRate = plan.BonusStepRate,
					ChildAge = plan.ChildAge,
					MaturityAmount = 0,
					AnnuityOptionId = (int)plan.AnnuityOption,
					AnnuityMode = (int)plan.AnnuityMode,
					Annuity = 0,
					Nco = 0,
					LoyaltyBasedOn = (int)plan.LoyaltyBasedOn,
					LoyaltyRate = plan.LaRate,
					ExtraPremium = 0,
					ClassType = 0,
					Installment = plan.Installment,
					InstallmentMode = (int)plan.InstallmentMode
				});

				foreach (var member in plan.Members)
				{
					policyMembers.Add(new CombinationPlanMemberDto
					{
						Id = member.Id.ToString(),
						CombinationPlanId = plan.Id.ToString(),
						MemberId = member.Member.Id.ToString(),
						MemberType = (int)member.MemberType,
						Sa = (int)member.Sa
					});
				}

				foreach (var rider in plan.Riders)
				{
					riders.Add(new CombinationPlanRiderDto
					{
						Id = rider.Id.ToString(),
						CombinationPlanId = plan.Id.ToString(),
						RiderId = rider.Rider.Id,
						MemberId = rider.Member.Id.ToString(),
						Term = rider.Term,
						Ppt = rider.Ppt,
						Sa = rider.Sa,
						Premium = rider.Premium
					});
				}
			}

			// With runInTransaction true, each list goes in under its own transaction, which makes
			// five separate transactions.
			Db.InsertAll(members, true);
			Db.InsertAll(details, true);
			Db.InsertAll(plans, true);
			Db.InsertAll(policyMembers, true);
			Db.InsertAll(riders, true);
		}

		/// <summary>
		/// For each plan, its rider and plan-member rows are deleted before the plan row. Detail
		/// and member rows follow, one Delete call per row.
		/// </summary>
		private void DeleteDetailRecords(Combination item)
		{
			string key = item.Id.ToString();
			var plans = Db.Table<CombinationPlanDto>().Where(x => x.CombinationId == key).ToList();
			foreach (var plan in plans)
			{
				var riders = Db.Table<CombinationPlanRiderDto>().Where(x => x.CombinationPlanId == plan.Id).ToList();
				var policyMembers = Db.Table<CombinationPlanMemberDto>().Where(x => x.CombinationPlanId == plan.Id).ToList();

				foreach (var rider in riders)
				{
					Db.Delete(rider);
				}

				foreach (var policyMember in policyMembers)
				{
					Db.Delete(policyMember);
				}

				Db.Delete(plan);
			}

			var details = Db.Table<CombinationDetailDto>().Where(x => x.CombinationId == key).ToList();
			foreach (var detail in details)
			{
				Db.Delete(detail);
			}

			var members = Db.Table<CombinationMemberDto>().Where(x => x.CombinationId == key).ToList();
			foreach (var member in members)
			{
				Db.Delete(member);
			}
		}

		/// <summary>
		/// Returns null when no plan row has this id. The Plan is rebuilt by the factory from
		/// PlanId as text. Nullable columns get defaults: a missing LoyaltyRate or Installment
		/// becomes 0, and a missing InstallmentMode becomes ANNUAL.
		/// </summary>
		public PolicyDetail FindPolicyDetailById(object id)
		{
			string keyValue = id.ToString();
			var dto = Db.Table<CombinationPlanDto>().Where(x => x.Id == keyValue).FirstOrDefault();
			PolicyDetail entity = null;

			if (dto != null)
			{
				entity = new PolicyDetail(new Guid(dto.Id))
				{
					Doc = dto.Doc,
                    Plan = _planFactory.CreateInstance(dto.PlanId.ToString()),
					Term = dto.Term,
					Ppt = dto.Ppt,
					Mode = (Mode)dto.Mode,
					Sa = dto.Sa,
					Premium = dto.Premium,
					LoyaltyBasedOn = (LoyaltyBasedOn)dto.LoyaltyBasedOn,
					LaRate = dto.LoyaltyRate ?? 0,
					AnnuityOption = (AnnuityOption)dto.AnnuityOptionId,
					AnnuityMode = (Mode)dto.AnnuityMode,
					BonusRate = dto.BonusRate,
					BonusStepRate = dto.BonusIncreaseRate,
					ChildAge = (int)dto.ChildAge,
					Installment = dto.Installment ?? 0,
					InstallmentMode = (Mode)(dto.InstallmentMode ?? (int)Mode.ANNUAL)
				};

				var members = Db.Table<CombinationPlanMemberDto>().Where(x => x.CombinationPlanId == dto.Id).ToList();
				foreach (var member in members)
				{
					entity.Members.Add(new PolicyMember(new Guid(member.Id))
					{
						Member = _memberService.FindById(member.MemberId),
						MemberType = (MemberType)member.MemberType,
						Sa = member.Sa
					});
				}

				var details = Db.Table<CombinationPlanRiderDto>().Where(x => x.CombinationPlanId == dto.Id).ToList();
				foreach (var detail in details)
				{
					entity.Riders.Add(new RiderDetail(new Guid(detail.Id))
					{
						Rider = _riderService.FindRiderById(detail.RiderId),
						Member = _memberService.FindById(detail.MemberId),
						Term = detail.Term,
						Ppt = detail.Ppt,
						Sa = detail.Sa,
						Premium = detail.Premium
					});
				}
			}

			return entity;
		}

		/// <summary>
		/// Finds the CombinationDetail row with this id and loads its owning combination through
		/// FindById. Returns null if the detail row does not exist.
		/// </summary>
		public Combination FindByDetailId(object id)
		{
			Combination entity = null;

			string keyType = id.ToString();
			var detail = Db.Table<CombinationDetailDto>().Where(x => x.Id == keyType).FirstOrDefault();
			if (detail != null)
			{
				entity = FindById(detail.CombinationId);
			}

			return entity;
		}
	}
}
