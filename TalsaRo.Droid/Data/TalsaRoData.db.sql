-- Data database (Constants.DBDATANAME) at schema version 1.00, with no user rows.
-- DbUpgrade takes it to TalsaRoConst.DB_VER: it adds the later columns and creates QuotationTopupWithdrawal,
-- MiniPolicy, Agency and PortalPolicy. DateTime columns hold .NET ticks.
BEGIN;

CREATE TABLE Setting (Id integer PRIMARY KEY NOT NULL, Value varchar);
-- Id 1 = DataEntryType.Version
INSERT INTO Setting VALUES (1, '1.00');

CREATE TABLE NoGenerator (BookType varchar(3) PRIMARY KEY NOT NULL, LastNo int NOT NULL DEFAULT 1, LastTempNo int NOT NULL DEFAULT 1);
-- number books for quotations and combinations (as IdGeneratorRepository starts them)
INSERT INTO NoGenerator VALUES ('QUO', 1, 1), ('COM', 1, 1);

CREATE TABLE Person (Id char(36) PRIMARY KEY NOT NULL, Name varchar(100), Gender char(1), Title varchar(10), PrintName varchar(100));
CREATE TABLE Member (Id char(36) PRIMARY KEY NOT NULL, Dob DateTime NOT NULL);
CREATE TABLE ProspectiveClient (Id char(36) PRIMARY KEY NOT NULL, WeddingDate DateTime NULL);
CREATE TABLE PersonAddress (Id char(36) PRIMARY KEY NOT NULL, PersonId char(36) NOT NULL, Address varchar(255), Area varchar(100),
  DefaultAddress boolean NOT NULL DEFAULT 0);
CREATE INDEX IX_PersonAddress ON PersonAddress (PersonId);
CREATE TABLE PersonContact (Id char(36) PRIMARY KEY NOT NULL, PersonId char(36) NOT NULL, ContactType int NOT NULL DEFAULT 0, No varchar(100),
  DefaultForContactType boolean NOT NULL DEFAULT 0);
CREATE INDEX IX_PersonContact ON PersonContact (PersonId);

CREATE TABLE Quotation (Id char(36) PRIMARY KEY NOT NULL, No int NOT NULL, Date DateTime NOT NULL, MemberId char(36),
  IncomeTaxRate money NOT NULL DEFAULT 0, ModifiedOn DateTime NOT NULL);
CREATE TABLE QuotationDetail (Id char(36) PRIMARY KEY NOT NULL, QuotationId char(36) NOT NULL, Doc DateTime NOT NULL, PlanId int NOT NULL,
  Term int NOT NULL, Ppt int NOT NULL, Sa integer NOT NULL, Mode int NOT NULL, Premium money NOT NULL DEFAULT 0,
  BonusRate money NOT NULL DEFAULT 0, BonusIncreaseRate money NOT NULL DEFAULT 0, ChildAge int NULL, MaturityAmount money NOT NULL DEFAULT 0,
  AnnuityOptionId int NULL, AnnuityMode int NULL, Annuity money NULL, Nco money NULL, LoyaltyBasedOn int NULL, LoyaltyRate money NULL,
  Installment int NULL, InstallmentMode int NULL, ExtraPremium money NULL, ClassType int NULL);
CREATE INDEX IX_QuotationDetail ON QuotationDetail (QuotationId);
CREATE TABLE QuotationMember (Id char(36) PRIMARY KEY NOT NULL, QuotationDetailId char(36) NOT NULL, MemberId char(36),
  MemberType int NOT NULL DEFAULT 0);
CREATE TABLE QuotationRider (Id char(36) PRIMARY KEY NOT NULL, QuotationDetailId char(36) NOT NULL, RiderId int NOT NULL, MemberId char(36),
  Term int NOT NULL, Ppt int NOT NULL, Sa integer NOT NULL, Premium money NOT NULL DEFAULT 0);

CREATE TABLE Combination (Id char(36) PRIMARY KEY NOT NULL, No int NOT NULL, Date DateTime NOT NULL, MemberId char(36),
  CombinationPlanId int NOT NULL, IncludeDab boolean NOT NULL DEFAULT 0, Inflation money NOT NULL DEFAULT 0,
  ProposeMinPolicy boolean NOT NULL DEFAULT 0, PromotionalSmsId int NOT NULL DEFAULT 0, ModifiedOn DateTime NOT NULL);
CREATE TABLE CombinationMember (Id char(36) PRIMARY KEY NOT NULL, CombinationId char(36) NOT NULL, MemberId char(36),
  MemberType int NOT NULL DEFAULT 0, MinRiskCover integer NOT NULL DEFAULT 0, IncomeTaxRate money NOT NULL DEFAULT 0);
CREATE TABLE CombinationDetail (Id char(36) PRIMARY KEY NOT NULL, CombinationId char(36) NOT NULL, MemberId char(36),
  BenefitType int NOT NULL, StartAge int NOT NULL, EndAge int NOT NULL, PaymentType int NOT NULL, Amount money NOT NULL DEFAULT 0,
  IncreaseWithInflation boolean NOT NULL DEFAULT 0);
CREATE TABLE CombinationPlan (Id char(36) PRIMARY KEY NOT NULL, CombinationId char(36) NOT NULL, Doc DateTime NOT NULL, PlanId int NOT NULL,
  Term int NOT NULL, Ppt int NOT NULL, Sa integer NOT NULL, Mode int NOT NULL, Premium money NOT NULL DEFAULT 0,
  BonusRate money NOT NULL DEFAULT 0, BonusIncreaseRate money NOT NULL DEFAULT 0, ChildAge int NULL, MaturityAmount money NOT NULL DEFAULT 0,
  AnnuityOptionId int NULL, AnnuityMode int NULL, Annuity money NULL, Nco money NULL, LoyaltyBasedOn int NULL, LoyaltyRate money NULL,
  Installment int NULL, InstallmentMode int NULL, ExtraPremium money NULL, ClassType int NULL);
CREATE INDEX IX_CombinationPlan ON CombinationPlan (CombinationId);
CREATE TABLE CombinationPlanMember (Id char(36) PRIMARY KEY NOT NULL, CombinationPlanId char(36) NOT NULL, MemberId char(36),
  MemberType int NOT NULL DEFAULT 0);
CREATE TABLE CombinationPlanRider (Id char(36) PRIMARY KEY NOT NULL, CombinationPlanId char(36) NOT NULL, RiderId int NOT NULL,
  MemberId char(36), Term int NOT NULL, Ppt int NOT NULL, Sa integer NOT NULL, Premium money NOT NULL DEFAULT 0);

COMMIT;
