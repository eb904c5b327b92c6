-- Sample rates made up for trying the app (formulas below), not the insurer's full tables.
-- System database (Constants.DBNAME). DateTime columns hold .NET ticks; decimals are REAL.
BEGIN;

CREATE TABLE Setting (Id integer PRIMARY KEY NOT NULL, Value varchar);
-- Id 1 = DataEntryType.Version; Value = Constants.SystemDatabaseVersion
INSERT INTO Setting VALUES (1, '1');

CREATE TABLE BasicPremium (PlanId integer NOT NULL, Term integer NOT NULL, Ppt integer NOT NULL, Age integer NOT NULL,
  FromDate bigint NOT NULL DEFAULT 0, ToDate bigint NOT NULL DEFAULT 0, FromSa bigint NOT NULL DEFAULT 0, ToSa bigint NOT NULL DEFAULT 0,
  FromYear integer NOT NULL DEFAULT 1, PlanOption integer NOT NULL DEFAULT 0, Gender integer NOT NULL DEFAULT 0,
  Rate float NOT NULL, Class1Rate float NOT NULL DEFAULT 0);
CREATE TABLE Bonus (BonusType varchar NOT NULL, ValuationYear bigint NOT NULL, FromSa bigint NOT NULL, ToSa bigint NOT NULL,
  FromTerm integer NOT NULL, ToTerm integer NOT NULL, FromPPT integer NOT NULL, ToPPT integer NOT NULL, Rate float NOT NULL,
  FromDoc bigint NOT NULL, ToDoc bigint NOT NULL, Revision integer NOT NULL DEFAULT 0);
CREATE TABLE Fab (FabType varchar NOT NULL, FromSa bigint NOT NULL, ToSa bigint NOT NULL, FromPremiumPaid integer NOT NULL,
  ToPremiumPaid integer NOT NULL, Rate float NOT NULL);
CREATE TABLE Loyalty (PlanId integer NOT NULL, FromTerm integer NOT NULL, ToTerm integer NOT NULL, FromYear integer NOT NULL,
  ToYear integer NOT NULL, Rate float NOT NULL);
CREATE TABLE RiderBasicPremium (RiderId integer NOT NULL, PlanId integer NOT NULL DEFAULT 0, Age integer NOT NULL, Term integer NOT NULL,
  Ppt integer NOT NULL, Rate float NOT NULL, FemaleRate float NOT NULL DEFAULT 0);
CREATE TABLE Surrender (FactorTable varchar NOT NULL, Term integer NOT NULL, Duration float NOT NULL, Rate float NOT NULL);
CREATE TABLE SurrenderGsv (PlanId integer NOT NULL, Term integer NOT NULL, Year integer NOT NULL, Rate float NOT NULL);
CREATE TABLE SurrenderGsvBonus (PlanId integer NOT NULL, Term integer NOT NULL, Year integer NOT NULL, Rate float NOT NULL);
CREATE TABLE BasicAnnuity (PlanId integer NOT NULL, AnnuityOptionId integer NOT NULL, Age integer NOT NULL, JointAge integer NOT NULL DEFAULT 0,
  Term integer NOT NULL DEFAULT 0, Yly float NOT NULL, Hly float NOT NULL, Qly float NOT NULL, Mly float NOT NULL);
CREATE TABLE BasicAnnuity850A2G (AnnuityOptionId integer NOT NULL, Age integer NOT NULL, JointAge integer NOT NULL DEFAULT 0,
  Term integer NOT NULL DEFAULT 0, Yly float NOT NULL, Hly float NOT NULL, Qly float NOT NULL, Mly float NOT NULL);
CREATE TABLE BasicAnnuity850H AS SELECT * FROM BasicAnnuity850A2G;
CREATE TABLE BasicAnnuity850I AS SELECT * FROM BasicAnnuity850A2G;
CREATE TABLE BasicAnnuity850JTerm0 AS SELECT * FROM BasicAnnuity850A2G;
CREATE TABLE BasicAnnuity850JTerm1to5 AS SELECT * FROM BasicAnnuity850A2G;
CREATE TABLE BasicAnnuity850JTerm6to10 AS SELECT * FROM BasicAnnuity850A2G;
CREATE TABLE BasicAnnuity850JTerm11to15 AS SELECT * FROM BasicAnnuity850A2G;
CREATE TABLE BasicAnnuity850JTerm16to20 AS SELECT * FROM BasicAnnuity850A2G;
CREATE TABLE BasicAnnuity858 (AnnuityOptionId integer NOT NULL, Age integer NOT NULL, JointAge integer NOT NULL DEFAULT 0,
  Term integer NOT NULL DEFAULT 0, Yly float NOT NULL);
CREATE TABLE BasicAnnuity857 (AnnuityOptionId integer NOT NULL, Age integer NOT NULL, JointAge integer NOT NULL DEFAULT 0,
  Yly float NOT NULL, Hly float NOT NULL, Qly float NOT NULL, Mly float NOT NULL);

-- numbers 0..100 for the generated rows (temporary, not stored)
CREATE TEMP TABLE n (i integer PRIMARY KEY);
WITH RECURSIVE c(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM c WHERE i < 100) INSERT INTO n SELECT i FROM c;

-- Premium per 1000 Sa (yearly, tabular). PremiumRateType 814 serves 814/914, 815 serves 815/915,
-- 817 serves 817/917 (single premium, Ppt 1), 833 serves 833/933 (Ppt = Term - 3), 807 has both Ppt = Term and Ppt 1.
-- Regular: f * (960 / (Ppt + 1) + 0.0035 * x^2), x = max(0, Age + Term / 2 - 20); e.g. 814 age 30 term 21 = 45.11.
-- Single: 1000 / (1 + 0.065 Term) + 0.03 * max(0, Age - 25)^2.
CREATE TEMP TABLE p (PlanId, MinAge, MaxAge, MinTerm, MaxTerm, MaxMaturity, PptLess, f);
INSERT INTO p VALUES (814, 8, 55, 12, 35, 75, 0, 1.0), (815, 18, 50, 15, 35, 75, 0, 1.04), (833, 18, 50, 13, 25, 65, 3, 1.0), (817, 0, 65, 10, 25, 75, NULL, 1.0),
  (807, 18, 50, 8, 25, 75, 0, 1.0), (807, 18, 50, 8, 25, 75, NULL, 1.0);
INSERT INTO BasicPremium (PlanId, Term, Ppt, Age, Rate)
SELECT PlanId, t.i, ifnull(t.i - PptLess, 1), a.i,
  round(CASE WHEN PptLess IS NULL THEN 1000.0 / (1 + 0.065 * t.i) + 0.03 * max(0, a.i - 25) * max(0, a.i - 25)
    ELSE f * (960.0 / (t.i - PptLess + 1) + 0.0035 * max(0, a.i + t.i / 2.0 - 20) * max(0, a.i + t.i / 2.0 - 20)) END, 2)
FROM p, n a, n t WHERE a.i BETWEEN MinAge AND MaxAge AND t.i BETWEEN MinTerm AND MaxTerm AND a.i + t.i <= MaxMaturity
ORDER BY PlanId, a.i, t.i;

-- 855 (term assurance) by PlanOption (the survival benefit option: 1 level, 2 increasing cover, 3 and 4 the same for
-- smokers) and Gender (0 male, 1 female), Ppt = Term: (0.8 + 0.0015 * x^2), x = Age + Term / 2 - 15, times 1.5 for smokers,
-- 1.25 for increasing cover and 0.85 for women; e.g. option 1, male, age 30, term 20 = 1.74.
INSERT INTO BasicPremium (PlanId, Term, Ppt, Age, PlanOption, Gender, Rate)
SELECT 855, t.i, t.i, a.i, o.i, g.i, round((0.8 + 0.0015 * (a.i + t.i / 2.0 - 15) * (a.i + t.i / 2.0 - 15))
  * (CASE WHEN o.i >= 3 THEN 1.5 ELSE 1 END) * (CASE WHEN o.i % 2 = 0 THEN 1.25 ELSE 1 END) * (1 - 0.15 * g.i), 2)
FROM n a, n t, n o, n g WHERE a.i BETWEEN 18 AND 65 AND t.i BETWEEN 10 AND 40 AND a.i + t.i <= 80 AND o.i BETWEEN 1 AND 4 AND g.i <= 1
ORDER BY a.i, t.i, o.i, g.i;

-- 857 (immediate annuity): yearly annuity per 1000 of purchase price by AnnuityOption and age; Hly, Qly and Mly are 1.5,
-- 2.25 and 3% less. For life (1): 60 + 0.9 * (Age - 30); guaranteed 5, 10, 15, 20 years (2-5): 1, 3, 6, 10 less;
-- return of purchase price (6): 55 + 0.1 * (Age - 30), to age 100; increasing 3% (7): 20 less. The spouse options
-- (8 50%, 9 100%: 4 and 8 less than for life; 10 with return of purchase price: 52 + 0.1 * (Age - 30)) take the
-- younger of the two ages, for both ages 40 to 75.
INSERT INTO BasicAnnuity857
SELECT Opt, Age, JointAge, round(y, 2), round(y * 0.985, 2), round(y * 0.9775, 2), round(y * 0.97, 2) FROM (
  SELECT o.i AS Opt, a.i AS Age, 0 AS JointAge, CASE o.i WHEN 6 THEN 55 + 0.1 * (a.i - 30)
    ELSE 60 + 0.9 * (a.i - 30) - CASE o.i WHEN 2 THEN 1 WHEN 3 THEN 3 WHEN 4 THEN 6 WHEN 5 THEN 10 WHEN 7 THEN 20 ELSE 0 END END AS y
  FROM n o, n a WHERE o.i BETWEEN 1 AND 7 AND a.i BETWEEN 30 AND CASE o.i WHEN 6 THEN 100 ELSE 85 END
  UNION ALL
  SELECT o.i, a.i, j.i, CASE o.i WHEN 10 THEN 52 + 0.1 * (min(a.i, j.i) - 30) ELSE 60 + 0.9 * (min(a.i, j.i) - 30) - 4 * (o.i - 7) END
  FROM n o, n a, n j WHERE o.i BETWEEN 8 AND 10 AND a.i BETWEEN 40 AND 75 AND j.i BETWEEN 40 AND 75)
ORDER BY Opt, Age, JointAge;

-- Bonus per 1000 Sa for each bonus year (FromDoc..ToDoc = 1 Apr .. 31 Mar, declared at ValuationYear = 31 Mar),
-- valuation years 2014..2022 (Constants.BONUS_LAST_VALUATION_DATE); the 2022 rate runs on for later dates.
CREATE TEMP TABLE b (BonusType, r1, r2, r3);
INSERT INTO b VALUES ('814', 40, 44, 48), ('914', 40, 44, 48), ('815', 40, 45, 49), ('915', 40, 45, 49),
  ('817', 38, 42, 45), ('917', 38, 42, 45), ('833', 40, 46, 50), ('933', 40, 46, 50);
CREATE TEMP TABLE tb (FromTerm, ToTerm, k);
INSERT INTO tb VALUES (1, 15, 1), (16, 20, 2), (21, 99, 3);
INSERT INTO Bonus
SELECT BonusType, (strftime('%s', y.i || '-03-31') + 62135596800) * 10000000, 0, 9999999999, FromTerm, ToTerm, 0, 99,
  CASE k WHEN 1 THEN r1 WHEN 2 THEN r2 ELSE r3 END - (y.i < 2017),
  (strftime('%s', (y.i - 1) || '-04-01') + 62135596800) * 10000000,
  CASE WHEN y.i = 2022 THEN 3155378975999999999 ELSE (strftime('%s', y.i || '-03-31') + 62135596800) * 10000000 END, 0
FROM b, tb, (SELECT i + 2000 AS i FROM n WHERE i BETWEEN 14 AND 22) y ORDER BY BonusType, y.i, FromTerm;

-- Final additional bonus per 1000 Sa by years of premium paid (none below 15 years)
INSERT INTO Fab VALUES ('ENP', 0, 499999, 15, 19, 20), ('ENP', 0, 499999, 20, 24, 40), ('ENP', 0, 499999, 25, 29, 90), ('ENP', 0, 499999, 30, 99, 200),
  ('ENP', 500000, 9999999999, 15, 19, 25), ('ENP', 500000, 9999999999, 20, 24, 50), ('ENP', 500000, 9999999999, 25, 29, 110), ('ENP', 500000, 9999999999, 30, 99, 250);

-- Riders (Constants: TermRiderNewId 11, CinRiderId 12, PwbRiderId 7; DAB and accident riders are priced in code).
-- Term rider (any plan, PlanId 0), per 1000 rider Sa: 0.3 + 0.0006 * (Age + Term / 2 - 10)^2, scaled by Term / Ppt
-- for limited pay (Ppt = Term - 3) and by 0.75 Term for single premium (Ppt 1).
CREATE TEMP VIEW tr AS SELECT a.i AS Age, t.i AS Term, 0.3 + 0.0006 * (a.i + t.i / 2.0 - 10) * (a.i + t.i / 2.0 - 10) AS r,
  1 + 0.0015 * (a.i + t.i / 2.0 - 10) * (a.i + t.i / 2.0 - 10) AS c, 0.5 + 0.002 * (a.i + t.i / 2.0 - 10) * (a.i + t.i / 2.0 - 10) AS w
  FROM n a, n t WHERE a.i BETWEEN 18 AND 65 AND t.i BETWEEN 5 AND 35 AND a.i + t.i <= 75;
INSERT INTO RiderBasicPremium SELECT 11, 0, Age, Term, Term, round(r, 2), round(r, 2) FROM tr;
INSERT INTO RiderBasicPremium SELECT 11, 0, Age, Term, Term - 3, round(r * Term / (Term - 3.0), 2), round(r * Term / (Term - 3.0), 2) FROM tr WHERE Term BETWEEN 13 AND 25;
INSERT INTO RiderBasicPremium SELECT 11, 0, Age, Term, 1, round(r * 0.75 * Term, 2), round(r * 0.75 * Term, 2) FROM tr WHERE Term BETWEEN 10 AND 25;
-- Critical illness rider, per 1000 rider Sa: 1 + 0.0015 * (Age + Term / 2 - 10)^2, women 10% less; table 814 serves
-- 814/815/914/915 (Ppt = Term), 933 has its own (Ppt = Term - 3).
INSERT INTO RiderBasicPremium SELECT 12, 814, Age, Term, Term, round(c, 2), round(c * 0.9, 2) FROM tr;
INSERT INTO RiderBasicPremium SELECT 12, 933, Age, Term, Term - 3, round(c * Term / (Term - 3.0), 2), round(c * 0.9 * Term / (Term - 3.0), 2) FROM tr WHERE Term BETWEEN 13 AND 25;
-- Premium waiver rider, per 100 of premium waived: 0.5 + 0.002 * (Age + Term / 2 - 10)^2 (Term = Ppt, cover to 70)
INSERT INTO RiderBasicPremium SELECT 7, 0, Age, Term, Term, round(w, 2), round(w, 2) FROM tr WHERE Age <= 55 AND Age + Term <= 70;

-- Special surrender value factor (% of paid-up value and bonus), table 1A, by term and elapsed half-years:
-- 100 / (1 + 0.065 * years left)
INSERT INTO Surrender SELECT '1A', t.i, d.i / 2.0, round(100.0 / (1 + 0.065 * (t.i - d.i / 2.0)), 2)
FROM n t, n d WHERE t.i BETWEEN 5 AND 40 AND d.i <= 2 * t.i ORDER BY t.i, d.i;

-- Guaranteed surrender value factor (% of premiums paid) by term and policy year: 30 up to year 3, 50 in years 4-7,
-- then rising to 90 in the last two years. GsvType 814 serves 814/815/915/833/933, 914 is 914's own.
INSERT INTO SurrenderGsv SELECT g.i, t.i, y.i,
  CASE WHEN y.i <= 3 THEN 30 WHEN y.i <= 7 THEN 50 WHEN y.i >= t.i - 1 THEN 90 ELSE round(50 + 40.0 * (y.i - 7) / max(1, t.i - 8), 2) END
FROM (SELECT 814 AS i UNION ALL SELECT 914) g, n t, n y WHERE t.i BETWEEN 5 AND 40 AND y.i BETWEEN 1 AND t.i ORDER BY g.i, t.i, y.i;
-- Cash value factor of vested bonus (% of bonus) by term and policy year: 0 before year 3, then 100 / (1 + 0.15 * years left).
-- GsvBonusType 814 serves 814/914/815/915/833/933, 817 serves 817/917.
INSERT INTO SurrenderGsvBonus SELECT g.i, t.i, y.i, CASE WHEN y.i < 3 THEN 0 ELSE round(100.0 / (1 + 0.15 * (t.i - y.i)), 2) END
FROM (SELECT 814 AS i UNION ALL SELECT 817) g, n t, n y WHERE t.i BETWEEN 5 AND 40 AND y.i BETWEEN 1 AND t.i ORDER BY g.i, t.i, y.i;

COMMIT;
