/*
 * Stores and loads quotations in SQLite as a header row with child rows for plan details, insured
 * members, riders and top-up/withdrawal entries, and rebuilds the domain objects from them. Reads
 * fill the header first and then each detail through FindPolicyDetailById, which queries its own
 * child tables and resolves members, plans and riders through the injected services. Writes run
 * through the base repository's persist hooks. A new quotation takes its number from the QUOTATION
 * counter row. Updates and deletes remove all detail rows and their children before the header
 * changes, and updates then reinsert them from the entity.
 */
using TalsaRo.Core.DTO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Plans;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalsaRo.Core.Repositories
{
    /// <summary>
    /// Class containing methods for retrieving quotation related queries from underlying data store
    /// </summary>
    public class QuotationRepository : SqliteBaseRepository<Quotation>, IQuotationRepository
    {
        #region Declarations
        private IIdGeneratorService _idGeneratorService;
        private IMemberService _memberService;
        /// <summary>
        /// Turns a stored plan id, passed as a string, into a plan instance when details are
        /// rebuilt.
        /// </summary>
        private readonly IPlanFactory _planFactory;
        /// <summary>
        /// Resolves stored rider ids back to rider objects when details are rebuilt.
        /// </summary>
        private readonly IRiderService _riderService;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor needing IUnitOfWork and the member, plan and rider services
        /// </summary>

        public QuotationRepository(IUnitOfWork unitOfWork, 
            IIdGeneratorService idGeneratorService, 
            IMemberService memberService, 
            IPlanFactory planFactory,
            IRiderService riderService) : base(unitOfWork)
        {
            _idGeneratorService = idGeneratorService;
            _memberService = memberService;
            _planFactory = planFactory;
            _riderService = riderService;
        }

        #endregion

        #region Core Methods
        /// <summary>
        /// Returns null when no header row has this id. Any key type is accepted, since it is
        /// compared through its string form.
        /// </summary>
        public override Quotation FindById(object id)
        {
            Quotation result = null;
            var _id = id.ToString();
            var qdto = Db.Table<QuotationDto>().Where(x => x.Id == _id).FirstOrDefault();
            if (qdto != null)
            {
                // The member is fetched again through the member service, so the quotation gets
                // the full member, not just the stored id.
                result = new Quotation(new Guid(qdto.Id))
                {
                    No = qdto.No,
                    Date = qdto.Date,
                    IncomeTaxRate = qdto.IncomeTaxRate,
                    PolicyMember = _memberService.FindById(qdto.MemberId)
                };

                // Each detail is then reloaded by id, which costs one detail query plus three
                // child-table queries per detail.
                var qdetailsdto = Db.Table<QuotationDetailDto>().Where(x => x.QuotationId == _id).ToList();
                foreach (var detailDto in qdetailsdto)
                {
                    var detail = FindPolicyDetailById(detailDto.Id);
                    result.PolicyDetails.Add(detail);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one paged list query on top of BasicSql. Member gender is fetched per row, and
        /// details are summarised only as a text hint, not loaded.
        /// </summary>
        public override IList<Quotation> FindAll(string whereSql, string orderBySql, int pageIndex, int pageSize)
        {
            string sql = BasicSql();

            string clause = " Where ";
            // BasicSql has no Where of its own, so the filter starts a Where clause; should it
            // gain one, the caller's filter is joined with And.
            if (sql.IndexOf(clause, StringComparison.OrdinalIgnoreCase) >= 0) clause = " And ";

            // whereSql and orderBySql are pasted into the SQL text as given, so they must be valid
            // SQLite fragments over the joined tables.
            if (!string.IsNullOrWhiteSpace(whereSql)) sql += clause + " " + whereSql;

            // The grouping is needed because the select uses GROUP_CONCAT over detail rows; it
            // collapses them to one row per quotation.
            sql += "  Group By Quotation.Id, Quotation.No, Quotation.Date, Quotation.MemberId, ";
            sql += "  Person.Name, Person.Title, Person.PrintName, Member.Dob ";

            if (string.IsNullOrWhiteSpace(orderBySql))
                sql += "  Order By Quotation.ModifiedOn Desc, Quotation.No Desc ";

            else
            {
                sql += " Order By " + orderBySql + " ";
            }

            // pageIndex is zero-based: pageIndex 2 with pageSize 20 gives Limit 20 Offset 40, i.e.
            // rows 41 to 60.
            sql += string.Format("Limit {0} Offset {1} ", pageSize, pageIndex * pageSize);

            var results = new List<Quotation>();
            var dtos = Db.Query<QuotationListDto>(sql).ToList();
            foreach (var dto in dtos)
            {
                results.Add(new Quotation(new Guid(dto.Id))
                {
                    No = dto.No,
                    Date = dto.Date,
                    DetailHint = dto.DetailHint.Replace(",", ", "),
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
            return results;
        }

        /// <summary>
        /// The inner join on QuotationDetail means a quotation without any detail rows never
        /// appears in FindAll results.
        /// </summary>
        protected override string BasicSql()
        {
            //String to get records from db
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Select Quotation.Id, Quotation.No, Quotation.Date, Quotation.MemberId, ");
            sb.AppendLine("       Person.Name, Person.Title, Person.PrintName, Member.Dob, ");
            sb.AppendLine("       GROUP_CONCAT(CAST(PlanId AS text) || '-' || Cast(Term AS text)) As DetailHint");
            sb.AppendLine("  From Quotation ");
            sb.AppendLine("  Join Person On Quotation.MemberId = Person.Id ");
            sb.AppendLine("  Join Member On Person.Id = Member.Id ");
            sb.AppendLine("  Join QuotationDetail on quotation.Id = QuotationDetail.QuotationId ");
            return sb.ToString();
        }

        /// <summary>
        /// The quotation number on the entity is ignored; the number comes from the counter row for
        /// the QUOTATION book type, which must exist or ng is null and the next line throws.
        /// </summary>
        protected override void PersistNewItem(Quotation item)
        {

            #region Save Header
            var bookType = Helpers.Enums.BookType.QUOTATION.ToString();
            NoGeneratorDto ng = Db.Table<NoGeneratorDto>()
                                .Where(x => x.BookType == bookType)
                                .FirstOrDefault();
            // The current LastNo is the number handed out. With LastNo 41 this quotation gets 41,
            // and the row is saved with LastNo and LastTempNo both 42.
            var no = ng.LastNo;
            ng.LastNo = ng.LastNo + 1;
            ng.LastTempNo = ng.LastNo;
            Db.Update(ng);

            QuotationDto _item = new QuotationDto
            {
                Id = item.Id.ToString(),
                No = no,
                Date = item.Date,
                IncomeTaxRate = item.IncomeTaxRate,
                MemberId = item.PolicyMember.Id.ToString(),
                ModifiedOn = System.DateTime.Now
            };

            // The header goes in before the details so their QuotationId points at an existing
            // quotation.
            Db.Insert(_item);
            #endregion

            #region Save Details

            InsertDetailRecords(item);
            #endregion

        }

        /// <summary>
        /// The header keeps the entity's existing number; only its fields and ModifiedOn are
        /// rewritten.
        /// </summary>
        protected override void PersistUpdatedItem(Quotation item)
        {
            //Header
            QuotationDto _item = new QuotationDto
            {
                Id = item.Id.ToString(),
                No = item.No,
                Date = item.Date,
                IncomeTaxRate = item.IncomeTaxRate,
                MemberId = item.PolicyMember.Id.ToString(),
                ModifiedOn = System.DateTime.Now
            };

            // Detail rows are not patched. All old rows and their children are removed and rebuilt
            // from the entity, so anything dropped from the entity disappears from the database.
            Db.Update(_item);
            
            //Delete existing full details records 
            DeleteDetailRecords(item);

            //Recreate the details
            InsertDetailRecords(item);
        }

        /// <summary>
        /// Child rows are removed before the header, leaving no detail rows that point at a missing
        /// quotation.
        /// </summary>
        protected override void PersistDeletedItem(Quotation item)
        {
            //Delete existing full details records 
            DeleteDetailRecords(item);

            //Delete header
            QuotationDto _item = new QuotationDto
            {
                Id = item.Id.ToString(),
                No = item.No,
                Date = item.Date,
                IncomeTaxRate = item.IncomeTaxRate,
                MemberId = item.PolicyMember.Id.ToString(),
                ModifiedOn = System.DateTime.Now
            };

            Db.Delete(_item);
        }

        /// <summary>
        /// Flattens every detail of the quotation and its members, riders and top-up/withdrawal
        /// entries into four lists, each keyed to its detail by QuotationDetailId. Entity ids are
        /// reused as row ids.
        /// </summary>
        private void InsertDetailRecords(Quotation item)
        {
            var qdetails = new List<QuotationDetailDto>();
            var qmembers = new List<QuotationMemberDto>();
            var qriders = new List<QuotationRiderDto>();
            var qtws = new List<TopupWithdrawalDto>();
            foreach (var detail in item.PolicyDetails)
            {

                qdetails.Add(new QuotationDetailDto
                {
                    Id = detail.Id.ToString(),
                    QuotationId = item.Id.ToString(),
                    Doc = detail.Doc,
                    PlanId = detail.Plan.Id,
                    Term = detail.Term,
                    Ppt = detail.Ppt,
                    Sa = detail.Sa,
                    Mode = (int)detail.Mode,
                    Premium = detail.Premium,
                    BonusRate = detail.BonusRate,
                    BonusIncreaseRate = detail.BonusStepRate,
                    BonusRateAfterPpt = detail.BonusRateAfterPpt,
                    ChildAge = detail.ChildAge,
                    MaturityAmount = 0,
                    AnnuityOptionId = (int)detail.AnnuityOption,
                    AnnuityMode = (int)detail.AnnuityMode,
                    Annuity = 0,
                    Nco = 0,
                    LoyaltyBasedOn = (int)detail.LoyaltyBasedOn,
                    LoyaltyRate = detail.LaRate,
                    ExtraPremium = 0,
                    ClassType = 0,
                    Installment = detail.Installment,
                    InstallmentMode = (int)detail.InstallmentMode,
                    SurvivalBenefitOption = (int)detail.SurvivalBenefitOption,
                    FundType = (int)detail.FundType,
                    AnnualReturn = detail.AnnualReturn,
                    Nav = detail.Nav,
                    CancerCoverOption = (int)detail.CancerCoverOption,
                    PayPremiumForYears = detail.PayPremiumForYears
                });

                foreach (var member in detail.Members)
                {
                    qmembers.Add(new QuotationMemberDto
                    {
                        Id = member.Id.ToString(),
                        QuotationDetailId = detail.Id.ToString(),
                        MemberId = member.Member.Id.ToString(),
                        MemberType = (int)member.MemberType,
                        Sa = (int)member.Sa
                    });
                }

                //Save the riders detail
                foreach (var rider in detail.Riders)
                {
                    qriders.Add(new QuotationRiderDto
                    {
                        Id = rider.Id.ToString(),
                        QuotationDetailId = detail.Id.ToString(),
                        RiderId = rider.Rider.Id,
                        MemberId = rider.Member.Id.ToString(),
                        Term = rider.Term,
                        Ppt = rider.Ppt,
                        Sa = rider.Sa,
                        Premium = rider.Premium
                    });
                }

                // add Topup Withdrawal
                foreach (var tw in detail.TopupWithdrawals)
                {
                    qtws.Add(new TopupWithdrawalDto
                    {
                        Id = tw.Id.ToString(),
                        QuotationDetailId = detail.Id.ToString(),
                        Date = tw.Date,
                        CashOut = tw.CashOut,
                        CashIn = tw.CashIn
                    });
                }
            }

            // Each list goes in with a single InsertAll call; the true flag asks sqlite-net to run
            // that batch in a transaction. Details are written before the rows that refer to them.
            Db.InsertAll(qdetails, true);
            Db.InsertAll(qriders, true);
            Db.InsertAll(qmembers, true);
            Db.InsertAll(qtws, true);
        }

        /// <summary>
        /// Deletes row by row: for each detail of the quotation, first its top-ups/withdrawals,
        /// riders and members, then the detail row itself.
        /// </summary>
        private void DeleteDetailRecords(Quotation item)
        {
            var qid = item.Id.ToString();
            var qdetails = Db.Table<QuotationDetailDto>().Where(x => x.QuotationId == qid).ToList();
            foreach (var qd in qdetails)
            {
                var tws = Db.Table<TopupWithdrawalDto>().Where(x => x.QuotationDetailId == qd.Id).ToList();
                var qriders = Db.Table<QuotationRiderDto>().Where(x => x.QuotationDetailId == qd.Id).ToList();
                var qmembers = Db.Table<QuotationMemberDto>().Where(x => x.QuotationDetailId == qd.Id).ToList();
                foreach (var tw in tws)
                {
                    Db.Delete(tw);
                }

                foreach(var r in qriders)
                {
                    Db.Delete(r);
                }

                foreach(var m in qmembers)
                {
                    Db.Delete(m);
                }

                Db.Delete(qd);
            }
        }
        #endregion

        #region Child Entity Methods

        /// <summary>
        /// Rebuilds one detail with its members, riders and top-up/withdrawal entries, or returns
        /// null for an unknown id.
        /// </summary>
        public PolicyDetail FindPolicyDetailById(object id)
        {
            var _id = id.ToString();
            var qd = Db.Table<QuotationDetailDto>().Where(x => x.Id == _id).FirstOrDefault();
            PolicyDetail result = null;
            if (qd != null)
            {
                result = new PolicyDetail(new Guid(qd.Id))
                {
                    Doc = qd.Doc,
                    Plan = _planFactory.CreateInstance(qd.PlanId.ToString()),
                    Term = qd.Term,
                    Ppt = qd.Ppt,
                    Mode = (Mode)qd.Mode,
                    Sa = qd.Sa,
                    Premium = qd.Premium,
                    LoyaltyBasedOn = (LoyaltyBasedOn)qd.LoyaltyBasedOn,
                    LaRate = qd.LoyaltyRate.GetValueOrDefault(),
                    AnnuityOption = (AnnuityOption)qd.AnnuityOptionId,
                    AnnuityMode = (Mode)qd.AnnuityMode,
                    BonusRate = qd.BonusRate,
                    BonusStepRate = qd.BonusIncreaseRate,
                    BonusRateAfterPpt = qd.BonusRateAfterPpt,
                    ChildAge = (int)qd.ChildAge,
                    Installment = qd.Installment ?? 0,
                    InstallmentMode = (Mode)(qd.InstallmentMode ?? 1),
                    SurvivalBenefitOption = (SurvivalBenefitOption)(qd.SurvivalBenefitOption ?? 0),
                    FundType = (FundType)(qd.FundType ?? 0),
                    Nav = qd.Nav,
                    AnnualReturn = qd.AnnualReturn,
                    CancerCoverOption = (CancerCoverOption)(qd.CancerCoverOption ?? 0),
                    PayPremiumForYears = qd.PayPremiumForYears
                };

                // Each member and each rider causes its own service lookup, so load cost grows
                // with the number of children.
                var qm = Db.Table<QuotationMemberDto>().Where(x => x.QuotationDetailId == qd.Id).ToList();                
                foreach (var member in qm)
                { 
                    result.Members.Add(new PolicyMember(new Guid(member.Id))
                    {
                        Member = _memberService.FindById(member.MemberId),
                        MemberType = (MemberType)member.MemberType,
                        Sa = member.Sa
                    });
                }

                var qriders = Db.Table<QuotationRiderDto>().Where(x => x.QuotationDetailId == qd.Id).ToList();                
                foreach (var rider in qriders)
                {
                    result.Riders.Add(new RiderDetail(new Guid(rider.Id))
                    {
                        Rider = _riderService.FindRiderById(rider.RiderId),
                        Member = _memberService.FindById(rider.MemberId),
                        Term = rider.Term,
                        Ppt = rider.Ppt,
                        Sa = rider.Sa,
                        Premium = rider.Premium
                    });
                }

                var qtws = Db.Table<TopupWithdrawalDto>().Where(x => x.QuotationDetailId == qd.Id).ToList();
                foreach (var tw in qtws)
                {
                    result.TopupWithdrawals.Add(new TopupWithdrawal(new Guid(tw.Id))
                    {
                        Date = tw.Date,
                        CashIn = tw.CashIn,
                        CashOut = tw.CashOut
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a detail id to its quotation id, then loads the whole quotation through FindById;
        /// returns null when the detail id is unknown.
        /// </summary>
        public Quotation FindByDetailId(object id)
        {
            Quotation result = null;
            var _id = id.ToString();
            var qdetail = Db.Table<QuotationDetailDto>().Where(x => x.Id == _id).FirstOrDefault();            
            if (qdetail != null)
            {
                result = FindById(qdetail.QuotationId); 
                
            }
            return result;
        }
        #endregion
    }

}
