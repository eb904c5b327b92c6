/*
 * Maps a ProspectiveClient entity onto SQLite rows in the Person, Member, ProspectiveClient,
 * PersonAddress and PersonContact tables, all keyed by the same Guid string. Single reads fetch
 * the person row and then the member, prospective-client, address and contact rows sharing its id.
 * The paged list runs one joined SQL statement that keeps only the default address. Writes go
 * through the Persist* overrides called by the base repository: inserts write the person first,
 * updates replace all address and contact rows, and deletes remove detail rows before the three
 * keyed rows.
 */
using TalsaRo.Core.DTO;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure;
using MvvmCross;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TalsaRo.Core.Repositories
{
    public class ProspectiveClientRepository: SqliteBaseRepository<ProspectiveClient>, IProspectiveClientRepository
    {
        public ProspectiveClientRepository(IUnitOfWork unitOfWork): base(unitOfWork) { }

        #region Persist functions
        public ProspectiveClient FindByName(string name)
        {
            ProspectiveClient pClient = null;
            // Takes the first person whose Name equals name; when several share a name, nothing
            // here fixes which one comes back. No match leaves pClient null.
            var personDto = Db.Table<PersonDto>().Where(x => x.Name == name).FirstOrDefault();
            // Reloads through FindById so the result carries addresses and contacts, not just the
            // person row.
            if (personDto != null)
                pClient = FindById(personDto.Id);

            return pClient;
        }

        public override ProspectiveClient FindById(object id)
        {
            ProspectiveClient pClient = null;
            // Person and detail tables hold ids as strings, so the key is compared as text; a Guid
            // id becomes its standard hyphenated form.
            string keyValue = id.ToString();
            var person = Db.Table<PersonDto>().Where(x => x.Id == keyValue).FirstOrDefault();
            if (person != null)
            {
                //merge the person, member and prospective client
                var pcDto = Db.Get<ProspectiveClientDto>(id);
                // Get looks up by primary key and throws when no row matches, so the Member and
                // ProspectiveClient rows must exist alongside the person; PersistNewItem writes
                // all three together.
                var memberDto = Db.Get<MemberDto>(id);
                
                // new Guid needs the stored Id to be a valid Guid string. Gender is stored as one
                // letter: "M" gives Male, and any other value, null included, gives Female.
                pClient = new ProspectiveClient(new Guid(person.Id))
                {
                    Name = person.Name,
                    Title = person.Title,
                    PrintName = person.PrintName,
                    Gender = person.Gender == "M" ? Gender.Male : Gender.Female,
                    Dob = memberDto.Dob,
                    WeddingDate = pcDto.WeddingDate
                };

                // Every address row of the person is attached, default or not, each keeping its
                // stored Id so a later update writes it back under the same key.
                var personAddresses = Db.Table<PersonAddressDto>().Where(x => x.PersonId == keyValue).ToList();
                foreach (var add in personAddresses)
                {
                    pClient.AddAddress(new AddressDetail(new Guid(add.Id))
                    {
                        Address = add.Address,
                        DefaultAddress = add.DefaultAddress,
                        Area = add.Area
                    });
                }

                // Contacts are attached the same way, each with its stored Id.
                var personContacts = Db.Table<PersonContactDto>().Where(x => x.PersonId == person.Id).ToList();
                foreach (var con in personContacts)
                {
                    pClient.AddContact(new ContactDetail(new Guid(con.Id)) {
                        No = con.No,
                        ContactType = con.ContactType,
                        DefaultForContactType = con.DefaultForContactType
                    });
                }
            }

            return pClient;
        }

        public override IList<ProspectiveClient> FindAll(string whereSql, string orderBySql
            , int pageIndex, int pageSize)
        {
            // BasicSql already ends in a Where clause, so the check below joins any extra filter
            // with And. For example, whereSql "Person.Name like 'A%'" is appended as "...
            // DefaultAddress = 1)  And  Person.Name like 'A%'". whereSql and orderBySql go in as
            // written, so they must use the table names from BasicSql.
            var sql = BasicSql();
                var afterWhere = " Where ";
            if (sql.IndexOf(afterWhere, StringComparison.OrdinalIgnoreCase) >= 0)
                afterWhere = " And ";

            if (!string.IsNullOrWhiteSpace(whereSql))
                sql += afterWhere + " " + whereSql;

            if (string.IsNullOrWhiteSpace(orderBySql))
                sql += " Order By Person.Name ";
            else
                sql += $" Order By {orderBySql} ";

            //SQLite does not support Top so I have to use Limit for paging
            sql += string.Format("Limit {0} Offset {1} ", pageSize, pageIndex * pageSize);

            // The sql above pages from index zero: pageIndex 2 with pageSize 20 appends "Limit 20
            // Offset 40", which gives rows 41 to 60 of the ordered result.
            List<ProspectiveClient> pClients = new List<ProspectiveClient>();
            // Query maps each result column to the ProspectiveClientListDto property with the same
            // name, giving one DTO per joined row.
            var list = Db.Query<ProspectiveClientListDto>(sql).ToList();
            foreach (var item in list)
            {
                // List entries are built only from the joined row. Gender is not selected and
                // contacts are not loaded, so callers that need the full client use FindById.
                var pClient = new ProspectiveClient(new Guid(item.Id))
                {
                    Name = item.Name,
                    Title = item.Title,
                    PrintName = item.PrintName,
                    Dob = item.Dob,
                    WeddingDate = item.WeddingDate
                };

                // A client with no address row gets null Address and Area from the left join, so
                // no address is added. Otherwise the single default address is attached, built
                // without a stored Id.
                if (!string.IsNullOrWhiteSpace(item.Address) || !string.IsNullOrWhiteSpace(item.Area))
                {
                    pClient.AddAddress(new AddressDetail
                    {
                        Address = item.Address,
                        Area = item.Area,
                        DefaultAddress = true
                    });
                }

                pClients.Add(pClient);
            }

            return pClients;
        }

        protected override void PersistNewItem(ProspectiveClient item)
        {
            // The Person row goes first; the Member and ProspectiveClient rows reuse its Id as
            // their own key.
            PersonDto personDto = new PersonDto
            {
                Id = item.Id.ToString(),
                Name = item.Name,
                Gender = item.Gender == Gender.Male ? "M" : "F",
                Title = item.Title,
                PrintName = item.PrintName
            };
            Db.Insert(personDto);

            //Insert to the related tables of Member, Prospective Client
            MemberDto memberDto = new MemberDto
            {
                Id = personDto.Id,
                Dob = item.Dob
            };
            Db.Insert(memberDto);

            // An unset WeddingDate, equal to DateTime.MinValue, is saved as null rather than as
            // that minimum value.
            ProspectiveClientDto pcDto = new ProspectiveClientDto
            {
                Id = personDto.Id,
                WeddingDate = item.WeddingDate == default(DateTime) ? null : item.WeddingDate
            };
            
            Db.Insert(pcDto);

            List<PersonAddressDto> personAddresses = new List<PersonAddressDto>();
            foreach (var add in item.Addresses)
            {
                personAddresses.Add(new PersonAddressDto {
                    Id = add.Id.ToString(),
                    Address = add.Address,
                    Area = add.Area,
                    DefaultAddress = add.DefaultAddress,
                    PersonId = personDto.Id
                });
            }
            // InsertAll with true runs the batch in one transaction; an empty collection inserts
            // nothing.
            Db.InsertAll(personAddresses, true);

            List<PersonContactDto> personContacts = new List<PersonContactDto>();
            foreach (var con in item.Contacts)
            {
                personContacts.Add(new PersonContactDto {
                    Id = con.Id.ToString(),
                    PersonId = personDto.Id,
                    No = con.No,
                    ContactType = con.ContactType,
                    DefaultForContactType = con.DefaultForContactType
                });
            }
            Db.InsertAll(personContacts, true);
        }

        protected override void PersistUpdatedItem(ProspectiveClient item)
        {
            // Detail rows are replaced wholesale. Every stored contact and address of the person
            // is deleted first, then the entity's current lists are inserted again. Removed items
            // therefore disappear, and edited ones are rewritten under their own Ids.
            var id = item.Id.ToString();
            var personContacts = Db.Table<PersonContactDto>().Where(x => x.PersonId == id).ToList();
            foreach (var con in personContacts)
            {
                Db.Delete<PersonContactDto>(con.Id);
            }

            var personAddresses = Db.Table<PersonAddressDto>().Where(x => x.PersonId == id).ToList();
            foreach (var add in personAddresses)
            {
                Db.Delete<PersonAddressDto>(add.Id);
            }

            PersonDto personDto = new PersonDto
            {
                Id = id,
                Name = item.Name,
                Title = item.Title,
                PrintName = item.PrintName,
                Gender = item.Gender == Gender.Female ? "F" : "M"
                
            };
            // Update matches the row by its primary key Id, the same key the insert used.
            Db.Update(personDto, typeof(PersonDto));

            MemberDto memberDto = new MemberDto
            {
                Id = id,
                Dob = item.Dob
            };
            Db.Update(memberDto, typeof(MemberDto));

            ProspectiveClientDto pcDto = new ProspectiveClientDto
            {
                Id = id,
                WeddingDate = item.WeddingDate
            };
            Db.Update(pcDto, typeof(ProspectiveClientDto));

            personAddresses = new List<PersonAddressDto>();
            foreach (var add in item.Addresses)
            {
                personAddresses.Add(new PersonAddressDto
                {
                    Id = add.Id.ToString(),
                    PersonId = id,
                    Address = add.Address,
                    Area = add.Area,
                    DefaultAddress = add.DefaultAddress
                });
            }
            // Re-inserts the addresses in one transaction. The old rows were deleted above, so
            // reusing their Ids does not clash with the primary key.
            Db.InsertAll(personAddresses, typeof(PersonAddressDto), true);

            personContacts = new List<PersonContactDto>();
            foreach (var con in item.Contacts)
            {
                personContacts.Add(new PersonContactDto
                {
                    Id = con.Id.ToString(),
                    PersonId = id,
                    No = con.No,
                    ContactType = con.ContactType,
                    DefaultForContactType = con.DefaultForContactType
                });
            }
            // Contacts are re-inserted the same way, after their old rows were removed at the
            // start.
            Db.InsertAll(personContacts, typeof(PersonContactDto), true);
        }

        protected override void PersistDeletedItem(ProspectiveClient item)
        {
            //remove all contact info and address
            DeleteDetailRecords(item);

            // After the detail rows, ProspectiveClient and Member are removed before Person, the
            // reverse of the insert order.
            var id = item.Id.ToString();
            Db.Delete<ProspectiveClientDto>(id);
            Db.Delete<MemberDto>(id);
            Db.Delete<PersonDto>(id);
        }
        #endregion

        #region Additional functions

        /// <summary>
        /// These expose the raw table queries so callers can build their own filters; MemberTable
        /// reads the Person table.
        /// </summary>
        public TableQuery<PersonDto> MemberTable => Db.Table<PersonDto>();
        public TableQuery<PersonAddressDto> MemberAddressTable => Db.Table<PersonAddressDto>();
        public TableQuery<PersonContactDto> MemberContactTable => Db.Table<PersonContactDto>();
        public TableQuery<ProspectiveClientDto> ProspectiveClientTable => Db.Table<ProspectiveClientDto>();

        #endregion

        #region Private functions

        //list of prospective clients will display the default address only

        protected override string BasicSql()
        {
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine("Select Person.Name, Person.Title, Person.PrintName, Person.Id, ");
            sqlBuilder.AppendLine("Member.Dob, ProspectiveClient.WeddingDate, ");
            sqlBuilder.AppendLine("PersonAddress.Address, PersonAddress.Area ");
            sqlBuilder.AppendLine("From Person ");
            sqlBuilder.AppendLine("Join Member On Person.Id = Member.Id ");
            sqlBuilder.AppendLine("Join ProspectiveClient On Member.Id = ProspectiveClient.Id ");
            sqlBuilder.AppendLine("Left Join PersonAddress on Person.Id = PersonAddress.PersonId ");
            // The left join with this filter keeps clients that have no address, whose
            // DefaultAddress comes back null. For clients with addresses, it keeps only rows
            // flagged as default. This Where is why FindAll joins further filters with And.
            sqlBuilder.AppendLine("  Where (PersonAddress.DefaultAddress is null or PersonAddress.DefaultAddress = 1) ");

            return sqlBuilder.ToString();
        }

        private ProspectiveClient CreateProspectiveClient(object id)
        {
            return new ProspectiveClient(id);
        }

        /// <summary>
        /// Removes the same detail rows as the start of PersistUpdatedItem, matched on the person's
        /// id string; each row is deleted by its own primary key.
        /// </summary>
        private void DeleteDetailRecords(ProspectiveClient item)
        {
            var id = item.Id.ToString();
            var personContacts = Db.Table<PersonContactDto>().Where(x => x.PersonId == id).ToList();
            foreach (var con in personContacts)
            {
                Db.Delete<PersonContactDto>(con.Id);
            }

            var personAddresses = Db.Table<PersonAddressDto>().Where(x => x.PersonId == id).ToList();
            foreach (var add in personAddresses)
            {
                Db.Delete<PersonAddressDto>(add.Id);
            }
        }

        private void DeleteAllCombinationOfClient(ProspectiveClient item)
        {
            //delete all combinations of the client if any
            var pClientId = item.Id.ToString();
            if (!string.IsNullOrWhiteSpace(pClientId))
            {
                // Resolves the combination repository from the MvvmCross container at call time.
                // It then asks for page index 0 with page size Int32.MaxValue, filtered on this
                // client's id as MemberId, and deletes each returned combination through that
                // repository's own Delete.
                var dbCombinationService = Mvx.Resolve<ICombinationRepository>();
                var whereSql = string.Format(" Combination.MemberId = '{0}'", pClientId);
                var combinations = dbCombinationService.FindAll(whereSql, string.Empty, 0, Int32.MaxValue);
                if (combinations != null && combinations.Count > 0)
                {
                    foreach (var comb in combinations)
                    {
                        dbCombinationService.Delete(comb);
                    }
                }
            }
        }

        private void DeleteAllQuotationsOfClient(ProspectiveClient item)
        {
            //delete all quotation of the client if any
            var pClientId = item.Id.ToString();
            if (!string.IsNullOrWhiteSpace(pClientId))
            {
                // Works like the combination clean-up: the quotation repository is resolved from
                // the container, queried on Quotation.MemberId, and each returned quotation is
                // deleted through it.
                var dbQuotationService = Mvx.Resolve<IQuotationRepository>();
                var whereSql = string.Format(" Quotation.MemberId = '{0}'", pClientId);
                var quotations = dbQuotationService.FindAll(whereSql, string.Empty, 0, Int32.MaxValue);
                if (quotations != null && quotations.Count > 0)
                {
                    foreach (var quote in quotations)
                    {
                        dbQuotationService.Delete(quote);
                    }
                }
            }
        }
        #endregion
    }
}
