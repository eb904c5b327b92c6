/*
 * Answers three lookups keyed by a plan number passed as a string: whether NearBirthday is true
 * for it, the display text for it, and a list of integers that Ppt works out from an entry age and
 * a term. All three are static switch tables with no fields, so they share no state and can be
 * called in any order. Ppt passes each plan number to one private helper, and many plan numbers
 * share a helper, so the rule a plan follows must be read from the dispatch switch, not guessed
 * from helper names. A plan number with no case gives true, a single space, or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalsaRo.Core.Helpers
{
    /// <summary>
    /// Holds no state. Every member is static and each Ppt helper builds a new list on each call,
    /// so a result can be changed by its caller without affecting later calls.
    /// </summary>
    public static class OldPlan
    {
        /// <summary>
        /// Returns false only for the plan numbers listed in the switch and true for every other
        /// string. That includes null, which matches no constant case, and any number PlanName does
        /// not know. Matching is an exact ordinal string comparison, so a padded or zero-prefixed
        /// form of a listed number such as "0102" also returns true.
        /// </summary>
        public static bool NearBirthday(string planNo)
        {
            // Each case returns at once, so the order of the cases has no effect. To move a plan
            // into the false group, add a case here. Every number listed also has an entry in
            // PlanName.
            switch (planNo)
            {
                case "102": return false;
                case "109": return false;
                case "113": return false;
                case "122": return false;
                case "135": return false;
                case "144": return false;
                case "145": return false;
                case "146": return false;
                case "147": return false;
                case "148": return false;
                case "159": return false;
                case "160": return false;
                case "161": return false;
                case "163": return false;
                case "170": return false;
                case "172": return false;
                case "176": return false;
                case "181": return false;
                case "183": return false;
                case "184": return false;
                case "185": return false;
                case "189": return false;
                case "810": return false;
                case "828": return false;
                case "832": return false;
                case "834": return false;
                case "903": return false;
                case "904": return false;
            }
            // Reached for every input not listed above.
            return true;
        }

        /// <summary>
        /// Maps a plan number to its display text by exact string match. Several numbers share one
        /// text (22 and 23, 107 and 108, or 154 to 157), so the text cannot be mapped back to a
        /// single plan number. An unknown number, or null, gives a single space rather than null,
        /// so a caller can print the result directly but has to compare against " " to detect a
        /// miss.
        /// </summary>
        public static string PlanName(string planNo)
        {
            switch (planNo)
            {
                // The codes are not contiguous. Gaps such as 4, 6, 9, 118 to 120 or 819 have no
                // entry and fall through to the single-space result.
                case "1": return "Whole Life Policy W/O Profits";
                case "2": return "Whole Life Policy With Profits";
                case "3": return "Ltd Payment Life Policy W/O Profit";
                case "5": return "Ltd Payment Life Policy With Profits";
                case "7": return "Ltd Payment Life Policy  W/O Profits (S.P.)";
                case "8": return "Ltd Payment Life Policy With Profits (S.P.)";
                case "11": return "Endowment Policy W/O Profits";
                case "14": return "Endowment Policy With Profits";
                case "17": return "Joint Life Assurance Policy With Profit";
                case "18": return "Double Endowment Policy W/O Profits";
                case "20": return "Educational Annuity";
                case "21": return "Pure Endowment";
                // Two consecutive codes with the same text. Ppt has no case for either, so both
                // get an empty list there.
                case "22": return "Gauranteed Triple Benefit";
                case "23": return "Gauranteed Triple Benefit";
                case "24": return "Anticipated Endowment";
                case "25": return "Anticipated Endowment";
                case "26": return "Anticipated Endowment";
                case "27": return "The Convertible Whole Life Policy";
                case "28": return "Convertible Whole Life";
                case "34": return "Multipurpose Policy";
                case "41": return "Children'S Def. Assurance";
                case "43": return "Term Insurance.";
                case "44": return "Immediate Annuity";
                case "45": return "Deferred Annuity Policy";
                case "47": return "Endowment Assurance by Ltd Payment";
                case "48": return "Limited Payment Endowment";
                case "50": return "Children'S Def. Assurance";
                case "51": return "Capital Redemption Assurance Without Profits";
                case "52": return "Mortgage Redemption Policy Without Profits";
                case "58": return "Convertible Term Assurance Policy W/O Profits";
                case "60": return "Immediate Annuity Certain";
                case "61": return "Deferred Annuity";
                case "73": return "Money Back";
                case "74": return "Money Back With Profits";
                case "75": return "Money-Back With Profits";
                case "76": return "Money Back";
                case "77": return "Cash & Cover";
                case "78": return "Cash & Cover";
                case "79": return "Progressive Protection";
                case "80": return "Children'S Anticipated";
                case "81": return "Children'S Anticipated";
                case "84": return "Multipurpose Policy";
                case "85": return "Anticipated Whole Life";
                case "86": return "Anticipated Whole Life";
                case "87": return "Janaraksha Policy";
                case "88": return "Jeevan Mitra With Profits";
                case "89": return "Jeevan Saathi (Profits)";
                case "90": return "Marriage/Educational-Annu";
                case "91": return "New Janaraksha Policy";
                case "92": return "New Cda Policy";
                case "93": return "New Money Back";
                case "94": return "Bima Sandesh";
                case "95": return "Bhavishya Jeevan Sp.End.,";
                case "96": return "Jeevan Dhara";
                case "97": return "Jeevan Akshay";
                case "101": return "Jeevan Balya";
                // The first of the codes for which NearBirthday returns false. 102 is also sent to
                // its own Ppt helper, Plan102Ppt.
                case "102": return "Jeevan Kishore";
                case "103": return "Jeevan Chhaya";
                case "104": return "Jeevan Griha - Doub.Cover";
                case "105": return "Jeevan Griha - Trip.Cover";
                case "106": return "Jeevan Surabhi";
                case "107": return "Jeevan Surabhi";
                case "108": return "Jeevan Surabhi";
                case "109": return "Jeevan Sukanya";
                case "110": return "Asha Deep";
                case "111": return "Bima Kiran";
                case "112": return "Jeevan Shree";
                case "113": return "Children's Money-Back Without Profit";
                case "114": return "Jeevan Aadhar";
                case "115": return "Immediate Annuity";
                case "116": return "Deferred Annuity Policy";
                case "117": return "Jeevan Sarita";
                case "121": return "Asha Deep - II W.Profits";
                case "122": return "Jeevan Suraksha With Life Cover";
                case "123": return "Jeevan Sanchay Plan";
                case "124": return "Jeevan Sanchay Plan";
                case "125": return "Jeevan Sanchay Plan";
                case "126": return "Jeevan Sanchay Plan";
                case "128": return "Jeevan Sneha For Women";
                case "129": return "Jeevan Asha";
                case "131": return "Jeevan Asha II";
                case "132": return "Bima Nivesh";
                case "133": return "Jeevan Mitra Triple Cover";
                case "135": return "Bal-Vidya";
                case "136": return "Jeevan Vishwas";
                case "137": return "Nav-Prabhat";
                case "140": return "Bima Plus";
                case "141": return "Bima Nivesh 2001";
                case "142": return "New Bima Nivesh";
                case "143": return "Bima Nivesh Triple Cover";
                case "144": return "New Jeevan Akshay";
                case "145": return "New Jeevan Dhara";
                case "146": return "New Jeevan Akshay-1";
                case "147": return "New Jeevan Suraksha-1";
                case "148": return "New Jeevan Dhara-1";
                case "149": return "Jeevan Anand";
                case "150": return "New Bima Kiran";
                case "151": return "New Jeevan Shree";
                case "152": return "Jeevan Rekha";
                case "153": return "Anmol Jeevan (Without Profit)";
                case "154": return "Jeevan Samridhi";
                case "155": return "Jeevan Samridhi";
                case "156": return "Jeevan Samridhi";
                case "157": return "Jeevan Samridhi";
                case "158": return "Bima Nivesh 2002";
                case "159": return "Komal Jeevan";
                case "160": return "Jeevan Bharati";
                // Shares its text with 828. NearBirthday is false for both, but Ppt sends 161 to
                // the unconditional single-1 rule and 828 to a rule that also checks age plus
                // term.
                case "161": return "Varishtha Pension Bima Yojana";
                case "162": return "Jeevan Shree-1";
                case "163": return "Jeevan Akshay-II";
                case "164": return "Anmol Jeevan-I (Without Profit)";
                case "165": return "Jeevan Saral";
                case "166": return "Bima Nivesh 2004";
                case "167": return "Jeevan Pramukh";
                case "168": return "Jeevan Anurag";
                case "169": return "Jeevan Nidhi";
                case "170": return "Jeevan Akshay-III";
                case "171": return "Bima Nivesh 2005";
                case "172": return "Future Plus";
                case "173": return "Jeevan Plus";
                case "174": return "Bima Gold";
                case "175": return "Bima Bachat";
                case "176": return "Jeevan Akshay-IV";
                case "177": return "Amulya Jeevan";
                case "178": return "Jeevan Tarang (With Profit)";
                case "179": return "New Bima Gold";
                case "180": return "Money Plus";
                case "181": return "Market Plus";
                case "183": return "Jeevan Akshay-V";
                case "184": return "Child Career";
                case "185": return "Child Future";
                case "186": return "Jeevan Amrit";
                case "187": return "Fortune Plus";
                case "188": return "Profit Plus";
                case "189": return "Jeevan Akshay-VI";
                case "190": return "Amulya Jeevan - 1";
                case "191": return "Market Plus-I";
                case "192": return "Jeevan Bharati-I";
                case "193": return "Money Plus - 1";
                case "194": return "Child Fortune Plus";
                case "195": return "Jeevan Aastha";
                case "196": return "Jeevan Varsha";
                case "197": return "Jeevan Saathi Plus";
                case "199": return "Jeevan Nischay";
                case "801": return "Wealth Plus";
                case "802": return "Endowment Plus";
                case "803": return "Pension Plus";
                case "804": return "Samridhi Plus";
                case "805": return "Bima Account-I";
                case "806": return "Bima Account-II";
                case "807": return "Jeevan Ankur";
                case "808": return "Jeevan Vriddhi";
                case "809": return "Jeevan Vaibhav";
                // This text includes its own code in parentheses, which keeps it distinct from the
                // similar text returned for 189.
                case "810": return "Jeevan Akshay-VI(810)";
                case "811": return "Flexi Plus";
                case "812": return "New Jeevan Nidhi.";
                case "813": return "Jeevan Sugam";
                case "814": return "New Endowment Plan";
                case "815": return "New Jeevan Anand";
                case "816": return "New Bima Bachat";
                case "817": return "Single Premium Endowment Plan";
                case "818": return "New Jeevan Nidhi";
                case "820": return "New Money Back Plan - 20 years";
                case "821": return "New Money Back Plan - 25 years";
                case "822": return "Anmol Jeevan - II";
                case "823": return "Amulya Jeevan - II";
                case "826": return "Jeevan Shagun";
                case "827": return "Jeevan Rakshak";
                case "828": return "Varishtha Pension Bima Yojana";
                case "830": return "Limited Premium Endowment Plan";
                case "831": return "Jeevan Sangam";
                case "832": return "New Children Money Back Plan";
                case "833": return "Jeevan Lakshya";
                case "834": return "Jeevan Tarun";
                case "835": return "New Endowment Plus";
                case "901": return "Health Plus";
                case "902": return "Health Protection Plus";
                case "903": return "Jeevan Arogya";
                case "904": return "Jeevan Arogya (New)";
            }

            // The fallback is one space character, not an empty string and not null.
            return " ";
        }


        /// <summary>
        /// Picks the helper that holds the rule for this plan number and returns that helper's list
        /// as it is. An empty list means either that the number has no case here or that the helper
        /// rejected the age and term it was given; the result alone cannot tell these apart. Values
        /// are in the same unit as term. Some helpers return constants that ignore both age and
        /// term, so a non-empty result does not prove the inputs were checked.
        /// </summary>
        public static IList<int> Ppt(string planNo, int age, int term, int accumulationTerm)
        {
            // Many numbers reuse another plan's helper. Numbers that PlanName knows but this
            // switch lacks, such as 17, 20 to 26, 44 or 145, fall through to the empty list at the
            // end.
            switch (planNo)
            {
                // 1 and 2 go to helpers with the same formula, 80 minus age with a floor of 35.
                case "1": return Plan1Ppt(age, term, accumulationTerm);
                case "2": return Plan2Ppt(age, term, accumulationTerm);
                case "3": return Plan3Ppt(age, term, accumulationTerm);
                case "5": return Plan5Ppt(age, term, accumulationTerm);
                case "7": return Plan7Ppt(age, term, accumulationTerm);
                case "8": return Plan8Ppt(age, term, accumulationTerm);
                case "11": return Plan11Ppt(age, term, accumulationTerm);
                case "14": return Plan14Ppt(age, term, accumulationTerm);
                // 18 is sent to the 14 rule. It therefore accepts a term of 5 or more with age
                // plus term at most 75.
                case "18": return Plan14Ppt(age, term, accumulationTerm);
                case "27": return Plan27Ppt(age, term, accumulationTerm);
                case "41": return Plan41Ppt(age, term, accumulationTerm);
                case "43": return Plan43Ppt(age, term, accumulationTerm);
                case "47": return Plan47Ppt(age, term, accumulationTerm);
                case "48": return Plan48Ppt(age, term, accumulationTerm);
                case "50": return Plan50Ppt(age, term, accumulationTerm);
                // 58 is sent to the 50 rule. It therefore needs a term of at least 25 and age plus
                // term at most 60.
                case "58": return Plan50Ppt(age, term, accumulationTerm);
                case "73": return Plan73Ppt(age, term, accumulationTerm);
                case "74": return Plan74Ppt(age, term, accumulationTerm);
                case "75": return Plan75Ppt(age, term, accumulationTerm);
                case "76": return Plan76Ppt(age, term, accumulationTerm);
                case "87": return Plan87Ppt(age, term, accumulationTerm);
                case "88": return Plan88Ppt(age, term, accumulationTerm);
                case "89": return Plan89Ppt(age, term, accumulationTerm);
                case "90": return Plan90Ppt(age, term, accumulationTerm);
                case "91": return Plan91Ppt(age, term, accumulationTerm);
                case "93": return Plan93Ppt(age, term, accumulationTerm);
                case "94": return Plan94Ppt(age, term, accumulationTerm);
                case "95": return Plan95Ppt(age, term, accumulationTerm);
                case "102": return Plan102Ppt(age, term, accumulationTerm);
                case "103": return Plan103Ppt(age, term, accumulationTerm);
                case "104": return Plan104Ppt(age, term, accumulationTerm);
                case "105": return Plan104Ppt(age, term, accumulationTerm);
                case "106": return Plan106Ppt(age, term, accumulationTerm);
                case "107": return Plan107Ppt(age, term, accumulationTerm);
                case "108": return Plan108Ppt(age, term, accumulationTerm);
                case "109": return Plan109Ppt(age, term, accumulationTerm);
                case "110": return Plan110Ppt(age, term, accumulationTerm);
                case "111": return Plan111Ppt(age, term, accumulationTerm);
                // 112 and 151 reuse the 162 rule, whose result depends only on term.
                case "112": return Plan162Ppt(age, term, accumulationTerm);
                case "113": return Plan113Ppt(age, term, accumulationTerm);
                case "114": return Plan114Ppt(age, term, accumulationTerm);
                case "121": return Plan121Ppt(age, term, accumulationTerm);
                case "122": return Plan122Ppt(age, term, accumulationTerm);
                // 123 to 126 reuse the constant rules of 73, 74, 75 and 93. They return 12, 15, 20
                // and 25 whatever the age and term. 154 to 157 below follow the same pattern.
                case "123": return Plan73Ppt(age, term, accumulationTerm);
                case "124": return Plan74Ppt(age, term, accumulationTerm);
                case "125": return Plan75Ppt(age, term, accumulationTerm);
                case "126": return Plan93Ppt(age, term, accumulationTerm);
                case "128": return Plan75Ppt(age, term, accumulationTerm);
                case "129": return Plan121Ppt(age, term, accumulationTerm);
                case "131": return Plan121Ppt(age, term, accumulationTerm);
                case "132": return Plan132Ppt(age, term, accumulationTerm);
                case "133": return Plan133Ppt(age, term, accumulationTerm);
                case "135": return Plan132Ppt(age, term, accumulationTerm);
                case "136": return Plan136Ppt(age, term, accumulationTerm);
                case "137": return Plan14Ppt(age, term, accumulationTerm);
                case "140": return Plan140Ppt(age, term, accumulationTerm);
                case "141": return Plan132Ppt(age, term, accumulationTerm);
                case "142": return Plan132Ppt(age, term, accumulationTerm);
                case "143": return Plan132Ppt(age, term, accumulationTerm);
                // 144, 170, 176, 183 and 189 all share the 189 rule: a single 1 while age plus
                // term is at most 85.
                case "144": return Plan189Ppt(age, term, accumulationTerm);
                // 146 uses the 132 rule, which always gives a single 1. The 145 just above it has
                // no case here and gets an empty list.
                case "146": return Plan132Ppt(age, term, accumulationTerm);
                case "147": return Plan147Ppt(age, term, accumulationTerm);
                case "148": return Plan147Ppt(age, term, accumulationTerm);
                case "149": return Plan149Ppt(age, term, accumulationTerm);
                case "150": return Plan150Ppt(age, term, accumulationTerm);
                case "151": return Plan162Ppt(age, term, accumulationTerm);
                case "152": return Plan152Ppt(age, term, accumulationTerm);
                case "153": return Plan153Ppt(age, term, accumulationTerm);
                case "154": return Plan73Ppt(age, term, accumulationTerm);
                case "155": return Plan74Ppt(age, term, accumulationTerm);
                case "156": return Plan75Ppt(age, term, accumulationTerm);
                case "157": return Plan93Ppt(age, term, accumulationTerm);
                case "158": return Plan132Ppt(age, term, accumulationTerm);
                case "159": return Plan159Ppt(age, term, accumulationTerm);
                // 133, 160 and 192 share one rule: a term of at least 15 and age plus term at most
                // 70.
                case "160": return Plan133Ppt(age, term, accumulationTerm);
                case "161": return Plan132Ppt(age, term, accumulationTerm);
                case "162": return Plan162Ppt(age, term, accumulationTerm);
                case "163": return Plan132Ppt(age, term, accumulationTerm);
                case "164": return Plan164Ppt(age, term, accumulationTerm);
                case "165": return Plan122Ppt(age, term, accumulationTerm);
                case "166": return Plan132Ppt(age, term, accumulationTerm);
                case "167": return Plan132Ppt(age, term, accumulationTerm);
                case "168": return Plan168Ppt(age, term, accumulationTerm);
                case "169": return Plan169Ppt(age, term, accumulationTerm);
                case "170": return Plan189Ppt(age, term, accumulationTerm);
                case "171": return Plan132Ppt(age, term, accumulationTerm);
                case "172": return Plan147Ppt(age, term, accumulationTerm);
                case "173": return Plan173Ppt(age, term, accumulationTerm);
                case "174": return Plan149Ppt(age, term, accumulationTerm);
                case "175": return Plan132Ppt(age, term, accumulationTerm);
                case "176": return Plan189Ppt(age, term, accumulationTerm);
                // 177 borrows the 823 rule, so it returns term when term is at least 5 and age
                // plus term is at most 70.
                case "177": return Plan823Ppt(age, term, accumulationTerm);
                case "178": return Plan178Ppt(age, term, accumulationTerm);
                case "179": return Plan149Ppt(age, term, accumulationTerm);
                case "180": return Plan147Ppt(age, term, accumulationTerm);
                case "181": return Plan147Ppt(age, term, accumulationTerm);
                case "183": return Plan189Ppt(age, term, accumulationTerm);
                case "184": return Plan184Ppt(age, term, accumulationTerm);
                case "185": return Plan184Ppt(age, term, accumulationTerm);
                case "186": return Plan186Ppt(age, term, accumulationTerm);
                case "187": return Plan187Ppt(age, term, accumulationTerm);
                case "188": return Plan188Ppt(age, term, accumulationTerm);
                case "189": return Plan189Ppt(age, term, accumulationTerm);
                case "190": return Plan190Ppt(age, term, accumulationTerm);
                case "191": return Plan147Ppt(age, term, accumulationTerm);
                case "192": return Plan133Ppt(age, term, accumulationTerm);
                case "193": return Plan14Ppt(age, term, accumulationTerm);
                case "194": return Plan194Ppt(age, term, accumulationTerm);
                case "195": return Plan132Ppt(age, term, accumulationTerm);
                case "196": return Plan196Ppt(age, term, accumulationTerm);
                case "197": return Plan197Ppt(age, term, accumulationTerm);
                case "199": return Plan132Ppt(age, term, accumulationTerm);
                case "801": return Plan801Ppt(age, term, accumulationTerm);
                // 147, 148, 172, 180, 181, 191, 802, 803 and 812 all get [1, term] from
                // Plan147Ppt, with no check on age or term.
                case "802": return Plan147Ppt(age, term, accumulationTerm);
                case "803": return Plan147Ppt(age, term, accumulationTerm);
                case "804": return Plan804Ppt(age, term, accumulationTerm);
                case "805": return Plan14Ppt(age, term, accumulationTerm);
                case "806": return Plan14Ppt(age, term, accumulationTerm);
                case "807": return Plan164Ppt(age, term, accumulationTerm);
                case "808": return Plan132Ppt(age, term, accumulationTerm);
                case "809": return Plan132Ppt(age, term, accumulationTerm);
                case "811": return Plan14Ppt(age, term, accumulationTerm);
                case "812": return Plan147Ppt(age, term, accumulationTerm);
                case "813": return Plan132Ppt(age, term, accumulationTerm);
                case "814": return Plan814Ppt(age, term, accumulationTerm);
                case "815": return Plan815Ppt(age, term, accumulationTerm);
                case "816": return Plan816Ppt(age, term, accumulationTerm);
                case "817": return Plan817Ppt(age, term, accumulationTerm);
                case "818": return Plan818Ppt(age, term, accumulationTerm);
                case "820": return Plan820Ppt(age, term, accumulationTerm);
                case "821": return Plan821Ppt(age, term, accumulationTerm);
                case "822": return Plan822Ppt(age, term, accumulationTerm);
                case "823": return Plan823Ppt(age, term, accumulationTerm);
                case "826": return Plan826Ppt(age, term, accumulationTerm);
                case "827": return Plan827Ppt(age, term, accumulationTerm);
                case "828": return Plan828Ppt(age, term, accumulationTerm);
                case "830": return Plan830Ppt(age, term, accumulationTerm);
                case "831": return Plan831Ppt(age, term, accumulationTerm);
                case "832": return Plan832Ppt(age, term, accumulationTerm);
                case "833": return Plan833Ppt(age, term, accumulationTerm);
                case "834": return Plan834Ppt(age, term, accumulationTerm);
                case "835": return Plan835Ppt(age, term, accumulationTerm);
                case "901": return Plan14Ppt(age, term, accumulationTerm);
                case "902": return Plan14Ppt(age, term, accumulationTerm);
                // 903 and 904 share the 904 rule: a term of at least 15 and age plus term at most
                // 80.
                case "903": return Plan904Ppt(age, term, accumulationTerm);
                case "904": return Plan904Ppt(age, term, accumulationTerm);
            }
            // Fallback for any number without a case, including null.
            return new List<int>();
        }

        /// <summary>
        /// Returns one value: 80 minus age, but never less than 35. Age 30 gives 50. Age 50 gives
        /// 80 - 50 = 30, which is raised to 35. Term is not read, and no age is rejected, so an age
        /// above 80 also gives 35.
        /// </summary>
        private static IList<int> Plan1Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(Math.Max(35, 80 - age));
            return ppt;
        }

        /// <summary>
        /// Same formula as Plan1Ppt: age 20 gives 60, and age 46 or older gives 35.
        /// </summary>
        private static IList<int> Plan2Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(Math.Max(35, 80 - age));
            return ppt;
        }

        /// <summary>
        /// Uses Min, not Max: 70 minus age, capped at 25. Age 40 gives 30, capped to 25. Age 60
        /// gives 10. Nothing rejects an age of 70 or more, so the single value can be zero or
        /// negative.
        /// </summary>
        private static IList<int> Plan3Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(Math.Min(25, 70 - age));
            return ppt;
        }

        /// <summary>
        /// Lists, in ascending order, every value from 5 to 55 for which age plus the value stays
        /// at or below 70. Age 60 gives 5 through 10 (six values). Age 15 gives the full range 5 to
        /// 55 (51 values). Age 66 or more gives an empty list, since 66 + 5 = 71.
        /// </summary>
        private static IList<int> Plan5Ppt(int age, int term, int accumulationTerm)
        {
            IList<int> ppt = new List<int>();
            for (int iter = 5; iter <= 55; iter++)
            {
                // The loop does not stop early. Once iter plus age passes 70, the remaining
                // iterations add nothing.
                if (iter + age <= 70)
                    ppt.Add(iter);
            }
            return ppt;
        }

        /// <summary>
        /// Gives a single 1 only when term is at least 20 and age plus term is at most 100. Age 40
        /// with term 30 gives [1]. Term 15, or age 75 with term 30, gives an empty list.
        /// </summary>
        private static IList<int> Plan7Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (20 <= term && age + term <= 100)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Same test as Plan7Ppt: term at least 20, age plus term at most 100, result [1].
        /// </summary>
        private static IList<int> Plan8Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (20 <= term && age + term <= 100)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Returns term itself when term is at least 5 and age plus term is at most 75. Age 45 with
        /// term 30 reaches 75 and gives [30]. Term 31 reaches 76 and gives an empty list.
        /// </summary>
        private static IList<int> Plan11Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 75)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Same bounds as Plan11Ppt. Ppt uses this rule for 14, 18, 137, 193, 805, 806, 811, 901
        /// and 902, so changing the limits here changes all of them.
        /// </summary>
        private static IList<int> Plan14Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 75)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Same shape as Plan14Ppt but with a minimum term of 10 and an end limit of 65. Age 50
        /// with term 15 gives [15]. Age 56 with term 10 gives an empty list.
        /// </summary>
        private static IList<int> Plan18Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 65)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 10 and age plus term is at most 100. Age 70 with term
        /// 25 gives [25].
        /// </summary>
        private static IList<int> Plan27Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 100)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Needs a term of 30 or more and age plus term at most 60. Age 25 with term 35 gives [35].
        /// Any age above 30 is always rejected, because 31 + 30 = 61 already passes the limit.
        /// </summary>
        private static IList<int> Plan41Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (30 <= term && age + term <= 60)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns 1, not term, when term is at least 1 and age plus term is at most 62. Age 50
        /// with term 10 gives [1]. Term 0 gives an empty list.
        /// </summary>
        private static IList<int> Plan43Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (1 <= term && age + term <= 62)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Age is not read. The 1 is added for any term from 5 to 40. Terms 15, 20 and 25 then add
        /// the multiples of 5 below the term. Term 20 gives [1, 5, 10, 15]. Term 30 gives [1]. Term
        /// 45 gives an empty list.
        /// </summary>
        private static IList<int> Plan47Ppt(int age, int term, int accumulationTerm)
        {
            IList<int> ppt = new List<int>();
            if (term >= 5 && term <= 40) ppt.Add(1);
            // This chain is separate from the check above. The 1 depends only on the 5-to-40
            // range, and this chain appends the longer options after it, so 1 always comes first
            // when present.
            if (term == 15) { ppt.Add(5); ppt.Add(10); }
            else if (term == 20) { ppt.Add(5); ppt.Add(10); ppt.Add(15); }
            else if (term == 25) { ppt.Add(5); ppt.Add(10); ppt.Add(15); ppt.Add(20); }
            return ppt;
        }

        /// <summary>
        /// Like Plan47Ppt, but the 1 is allowed up to term 50 and term 10 also adds 5. Term 10
        /// gives [1, 5]. Term 25 gives [1, 5, 10, 15, 20]. Term 50 gives [1]. Age is not read.
        /// </summary>
        private static IList<int> Plan48Ppt(int age, int term, int accumulationTerm)
        {
            IList<int> ppt = new List<int>();
            if (term >= 5 && term <= 50) ppt.Add(1);
            // Only the exact terms 10, 15, 20 and 25 add values. Every other term in range keeps
            // just the 1.
            if (term == 10) ppt.Add(5);
            else if (term == 15) { ppt.Add(5); ppt.Add(10); }
            else if (term == 20) { ppt.Add(5); ppt.Add(10); ppt.Add(15); }
            else if (term == 25) { ppt.Add(5); ppt.Add(10); ppt.Add(15); ppt.Add(20); }
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 25 and age plus term is at most 60. Ppt uses it for
        /// 50 and 58. Age 30 with term 30 gives [30]. Age 36 cannot pass at any term, since 36 + 25
        /// = 61.
        /// </summary>
        private static IList<int> Plan50Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (25 <= term && age + term <= 60)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 5 and age plus term is at most 55. Age 40 with term
        /// 15 gives [15].
        /// </summary>
        private static IList<int> Plan58Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 55)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Always [12], whatever the inputs. Shared by 73, 123 and 154.
        /// </summary>
        private static IList<int> Plan73Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(12);
            return ppt;
        }

        /// <summary>
        /// Always [15], whatever the inputs. Shared by 74, 124 and 155.
        /// </summary>
        private static IList<int> Plan74Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(15);
            return ppt;
        }

        /// <summary>
        /// Always [20], whatever the inputs. Shared by 75, 125, 128 and 156.
        /// </summary>
        private static IList<int> Plan75Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(20);
            return ppt;
        }

        /// <summary>
        /// Always [25]. Only 76 uses it.
        /// </summary>
        private static IList<int> Plan76Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(25);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 10 and age plus term is at most 70. Age 55 with term
        /// 15 gives [15].
        /// </summary>
        private static IList<int> Plan87Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Minimum term 15 and end limit 70. Age 50 with term 20 gives [20]. Age 56 is rejected at
        /// any allowed term.
        /// </summary>
        private static IList<int> Plan88Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Same bounds as Plan88Ppt: a term of at least 15 and age plus term at most 70.
        /// </summary>
        private static IList<int> Plan89Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 5 and age plus term is at most 70. Age 60 with term
        /// 10 gives [10].
        /// </summary>
        private static IList<int> Plan90Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Minimum term 12 and end limit 70. Age 58 with term 12 gives [12]. Age 59 with term 12
        /// gives an empty list.
        /// </summary>
        private static IList<int> Plan91Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (12 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Always [25], the same value as Plan76Ppt. Shared by 93, 126 and 157.
        /// </summary>
        private static IList<int> Plan93Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(25);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 5 and age plus term is at most 65.
        /// </summary>
        private static IList<int> Plan94Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 65)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Same bounds as Plan91Ppt: a term of at least 12 and age plus term at most 70.
        /// </summary>
        private static IList<int> Plan95Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (12 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Two values, 1 and term, with no check on either input. Term 15 gives [1, 15]. A zero or
        /// negative term is returned as it is.
        /// </summary>
        private static IList<int> Plan102Ppt(int age, int term, int accumulationTerm)
        {
            return new List<int>() { 1, term };
        }

        /// <summary>
        /// Returns term when term is at least 18 and age plus term is at most 65. Age 40 with term
        /// 20 gives [20]. Age 48 is rejected at every term.
        /// </summary>
        private static IList<int> Plan103Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (18 <= term && age + term <= 65)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Used by 104 and 105. The value returned is capped at 25, but the age-plus-term check
        /// uses the uncapped term. Age 30 with term 30 passes (60) and gives [25]. Term 20 gives
        /// [20].
        /// </summary>
        private static IList<int> Plan104Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 65)
                ppt.Add(Math.Min(term, 25));
            return ppt;
        }

        /// <summary>
        /// Always [12], whatever the inputs.
        /// </summary>
        private static IList<int> Plan106Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(12);
            return ppt;
        }

        /// <summary>
        /// Always [15], whatever the inputs.
        /// </summary>
        private static IList<int> Plan107Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(15);
            return ppt;
        }

        /// <summary>
        /// Always [18], whatever the inputs.
        /// </summary>
        private static IList<int> Plan108Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(18);
            return ppt;
        }

        /// <summary>
        /// The age argument is replaced with 50 - term before use, so the result depends only on
        /// term: 20 - (50 - term), which is term - 30. Term 45 gives [15]. Term 30 gives [0].
        /// Nothing is ever rejected.
        /// </summary>
        private static IList<int> Plan109Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            age = 50 - term;
            ppt.Add(20 - age);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 15 and age plus term is at most 65.
        /// </summary>
        private static IList<int> Plan110Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 65)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 15 and age plus term is at most 60. Age 40 with term
        /// 20 gives [20]. Age 46 is rejected at any allowed term.
        /// </summary>
        private static IList<int> Plan111Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 60)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Age is replaced with 26 - term, so the second value is 18 - (26 - term), which is term -
        /// 8. Term 20 gives [1, 12]. The caller's age never affects the result, and both values are
        /// always present.
        /// </summary>
        private static IList<int> Plan113Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            age = 26 - term;
            ppt.Add(1);
            ppt.Add(18 - age);
            return ppt;
        }

        /// <summary>
        /// Returns the seven values 1, 10, 15, 20, 25, 30 and 35 only when term is exactly 0. Any
        /// other term, positive or negative, gives an empty list. Age is not read.
        /// </summary>
        private static IList<int> Plan114Ppt(int age, int term, int accumulationTerm)
        {
            IList<int> ppt = new List<int>();
            if (term == 0)
            {
                ppt.Add(1);
                ppt.Add(10);
                ppt.Add(15);
                ppt.Add(20);
                ppt.Add(25);
                ppt.Add(30);
                ppt.Add(35);
            }
            return ppt;
        }

        /// <summary>
        /// Minimum term 15 and end limit 65, returning term. Shared by 121, 129 and 131.
        /// </summary>
        private static IList<int> Plan121Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 65)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Minimum term 5 and end limit 70, returning term. Ppt uses it for 122 and 165.
        /// </summary>
        private static IList<int> Plan122Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Always [1], whatever the inputs. Ppt routes 132, 135, 141 to 143, 146, 158, 161, 163,
        /// 166, 167, 171, 175, 195, 199, 808, 809 and 813 here.
        /// </summary>
        private static IList<int> Plan132Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 15 and age plus term is at most 70. Used by 133, 160
        /// and 192.
        /// </summary>
        private static IList<int> Plan133Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Gives [1, min(term, 25)] when term is at least 10 and age plus term is at most 75. Age
        /// 40 with term 30 passes at 70 and gives [1, 25]. Age 40 with term 36 reaches 76 and gives
        /// an empty list.
        /// </summary>
        private static IList<int> Plan136Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 75)
            {
                ppt.Add(1);
                ppt.Add(Math.Min(term, 25));
            }
            return ppt;
        }

        /// <summary>
        /// Always [1, 10]. Neither age nor term is read.
        /// </summary>
        private static IList<int> Plan140Ppt(int age, int term, int accumulationTerm)
        {
            return new List<int>() { 1, 10 };
        }

        /// <summary>
        /// [1, term] with no check. Term 12 gives [1, 12]. Nine plan numbers share this rule, so
        /// changing it changes all of them.
        /// </summary>
        private static IList<int> Plan147Ppt(int age, int term, int accumulationTerm)
        {
            return new List<int>() { 1, term };
        }

        /// <summary>
        /// Accepts a term as short as 2, with age plus term at most 75. Used by 149, 174 and 179.
        /// Age 70 with term 5 gives [5].
        /// </summary>
        private static IList<int> Plan149Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (2 <= term && age + term <= 75)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 10 and age plus term is at most 60.
        /// </summary>
        private static IList<int> Plan150Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 60)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// The fixed values 1, 5, 10, 15, 20 and 25, followed by term, with no check. If term
        /// equals one of the fixed values, that value appears twice: term 20 gives [1, 5, 10, 15,
        /// 20, 25, 20].
        /// </summary>
        private static IList<int> Plan152Ppt(int age, int term, int accumulationTerm)
        {
            return new List<int>() { 1, 5, 10, 15, 20, 25, term };
        }

        /// <summary>
        /// [1, term] with no check, the same result as Plan147Ppt.
        /// </summary>
        private static IList<int> Plan153Ppt(int age, int term, int accumulationTerm)
        {
            return new List<int>() { 1, term };
        }

        /// <summary>
        /// [1, term - 8] with no check. Term 18 gives [1, 10]. A term below 8 makes the second
        /// value negative.
        /// </summary>
        private static IList<int> Plan159Ppt(int age, int term, int accumulationTerm)
        {
            return new List<int>() { 1, term - 8 };
        }

        /// <summary>
        /// Age is not read. The 1 is offered for terms 5 to 25. Extra values come only for the
        /// exact terms 5, 10, 15, 20 and 25, and the list grows with the term. Term 10 gives [1, 2,
        /// 3, 4, 6]. Term 12 gives [1]. Term 30 gives an empty list.
        /// </summary>
        private static IList<int> Plan162Ppt(int age, int term, int accumulationTerm)
        {
            IList<int> ppt = new List<int>();
            if (term >= 5 && term <= 25) ppt.Add(1);

            if (term == 5) { ppt.Add(2); ppt.Add(3); }
            else if (term == 10) { ppt.Add(2); ppt.Add(3); ppt.Add(4); ppt.Add(6); }
            else if (term == 15) { ppt.Add(2); ppt.Add(3); ppt.Add(4); ppt.Add(6); ppt.Add(8); ppt.Add(10); }
            else if (term == 20) { ppt.Add(2); ppt.Add(3); ppt.Add(4); ppt.Add(6); ppt.Add(8); ppt.Add(10); ppt.Add(12); }
            else if (term == 25) { ppt.Add(2); ppt.Add(3); ppt.Add(4); ppt.Add(6); ppt.Add(8); ppt.Add(10); ppt.Add(12); ppt.Add(16); }
            return ppt;
        }

        /// <summary>
        /// [1, term] when term is at least 5 and age plus term is at most 65, otherwise an empty
        /// list. Used by 164 and 807. Age 50 with term 10 gives [1, 10].
        /// </summary>
        private static IList<int> Plan164Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 65)
            {
                ppt.Add(1);
                ppt.Add(term);
            }
            return ppt;
        }

        /// <summary>
        /// [3, 4, 5] for terms 5, 10, 15, 20 and 25, and an empty list for any other term. The
        /// stacked case labels share one body, and age is not read.
        /// </summary>
        private static IList<int> Plan167Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            switch (term)
            {
                case 5:
                case 10:
                case 15:
                case 20:
                case 25:
                    ppt.Add(3);
                    ppt.Add(4);
                    ppt.Add(5);
                    break;
            }
            return ppt;
        }

        /// <summary>
        /// [1, term - 3, term] when term is at least 5 and age plus term is at most 70. Term 15
        /// gives [1, 12, 15]. Term 5 gives [1, 2, 5].
        /// </summary>
        private static IList<int> Plan168Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 70)
            {
                ppt.Add(1);
                ppt.Add(term - 3);
                ppt.Add(term);
            }
            return ppt;
        }

        /// <summary>
        /// [1, term] when term is at least 18 and age plus term is at most 70. Age 45 with term 20
        /// gives [1, 20]. Age 53 is rejected at every term.
        /// </summary>
        private static IList<int> Plan169Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (18 <= term && age + term <= 70)
            {
                ppt.Add(1);
                ppt.Add(term);
            }
            return ppt;
        }

        /// <summary>
        /// [1, term] whatever the age, with no check on term.
        /// </summary>
        private static IList<int> Plan173Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            age = 100 - term;
            ppt.Add(1);
            ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// [1, 6, term] only for terms 10, 15 and 20. Term 15 gives [1, 6, 15]. Any other term
        /// gives an empty list. Age is not read.
        /// </summary>
        private static IList<int> Plan178Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            switch (term)
            {
                case 10:
                case 15:
                case 20:
                    ppt.Add(1);
                    ppt.Add(6);
                    ppt.Add(term);
                    break;
            }
            return ppt;
        }

        /// <summary>
        /// [6, term - 5] with no check. Used by 184 and 185. Term 18 gives [6, 13]. A term of 11
        /// gives [6, 6], and a term below 5 makes the second value negative.
        /// </summary>
        private static IList<int> Plan184Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(6);
            ppt.Add(term - 5);
            return ppt;
        }

        /// <summary>
        /// [3, 4, 5] when term is at least 10 and age plus term is at most 70. These values do not
        /// depend on term.
        /// </summary>
        private static IList<int> Plan186Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 70)
            {
                ppt.Add(3);
                ppt.Add(4);
                ppt.Add(5);
            }
            return ppt;
        }

        /// <summary>
        /// [5] when term is at least 5 and age plus term is at most 65.
        /// </summary>
        private static IList<int> Plan187Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 65)
            {
                ppt.Add(5);
            }
            return ppt;
        }

        /// <summary>
        /// [1, 3, 4, 5] when term is at least 5 and age plus term is at most 70.
        /// </summary>
        private static IList<int> Plan188Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 70)
            {
                ppt.Add(1);
                ppt.Add(3);
                ppt.Add(4);
                ppt.Add(5);
            }
            return ppt;
        }

        /// <summary>
        /// A single 1 when term is not negative and age plus term is at most 85. Term 0 is
        /// accepted, so age 85 with term 0 still gives [1], while age 86 gives an empty list.
        /// </summary>
        private static IList<int> Plan189Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (0 <= term && age + term <= 85)
            {
                ppt.Add(1);
            }
            return ppt;
        }

        /// <summary>
        /// [1, term] when term is at least 5 and age plus term is at most 70.
        /// </summary>
        private static IList<int> Plan190Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 70)
            {
                ppt.Add(1);
                ppt.Add(term);
            }
            return ppt;
        }

        /// <summary>
        /// Age is replaced with 25 - term, so only term decides the branch. Terms 10 to 14 map to
        /// ages 11 to 15 and give [1]. Every other term gives [1, term]. Term 12 maps to 13 and
        /// gives [1]. Term 20 maps to 5 and gives [1, 20].
        /// </summary>
        private static IList<int> Plan194Ppt(int age, int term, int accumulationTerm)
        {
            IList<int> ppt = new List<int>();
            age = 25 - term;
            if (age >= 11 && age <= 15)
            {
                ppt.Add(1);
            }
            else
            {
                ppt.Add(1);
                ppt.Add(term);
            }
            return ppt;
        }

        /// <summary>
        /// Always [9], whatever the inputs.
        /// </summary>
        private static IList<int> Plan196Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            ppt.Add(9);
            return ppt;
        }

        /// <summary>
        /// [1, term] for terms 10, 15 and 20, and [1] for every other term, including zero or
        /// negative. The result is never empty.
        /// </summary>
        private static IList<int> Plan197Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            switch (term)
            {
                case 10:
                case 15:
                case 20:
                    ppt.Add(1);
                    ppt.Add(term);
                    break;
                default:
                    ppt.Add(1);
                    break;
            }
            return ppt;
        }

        /// <summary>
        /// [1, 3] only when term is exactly 10, otherwise an empty list. Age is not read.
        /// </summary>
        private static IList<int> Plan801Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (term == 10)
            {
                ppt.Add(1);
                ppt.Add(3);
            }
            return ppt;
        }

        /// <summary>
        /// [1, 5] only when term is exactly 10, otherwise an empty list.
        /// </summary>
        private static IList<int> Plan804Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (term == 10)
            {
                ppt.Add(1);
                ppt.Add(5);
            }
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 12 and age plus term is at most 75. Age 55 with term
        /// 20 gives [20].
        /// </summary>
        private static IList<int> Plan814Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (12 <= term && age + term <= 75)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 15 and age plus term is at most 75. Age 61 is
        /// rejected at every term.
        /// </summary>
        private static IList<int> Plan815Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 75)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns 1, not term, when term is at least 9 and age plus term is at most 75.
        /// </summary>
        private static IList<int> Plan816Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (9 <= term && age + term <= 75)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Returns 1 when term is at least 10 and age plus term is at most 75.
        /// </summary>
        private static IList<int> Plan817Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 75)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Two separate checks, each adding one value, with the 1 placed first. The 1 needs age 20
        /// to 60, a term of 5 or more and age plus term at most 65. Term itself needs a term of 7
        /// or more and the same limit. Age 30 with term 10 gives [1, 10]. Age 30 with term 5 gives
        /// [1]. Age 18 with term 10 gives [10]. Age 62 with term 3 gives an empty list.
        /// </summary>
        private static IList<int> Plan818Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (age >= 20 && age <= 60 && term >= 5 && age + term <= 65)
                ppt.Add(1);

            if (term >= 7 && age + term <= 65)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Gives the fixed value 15 when term is at least 20 and age plus term is at most 70. The
        /// value stays 15 for any accepted term.
        /// </summary>
        private static IList<int> Plan820Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (20 <= term && age + term <= 70)
                ppt.Add(15);
            return ppt;
        }

        /// <summary>
        /// Gives the fixed value 20 when term is at least 25 and age plus term is at most 70. Age
        /// 45 with term 25 passes, and age 46 does not.
        /// </summary>
        private static IList<int> Plan821Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (25 <= term && age + term <= 70)
                ppt.Add(20);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 5 and age plus term is at most 65.
        /// </summary>
        private static IList<int> Plan822Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 65)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 5 and age plus term is at most 70. Shared by 177 and
        /// 823.
        /// </summary>
        private static IList<int> Plan823Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (5 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns 1 when term is at least 12 and age plus term is at most 57. Any age above 45 is
        /// rejected at every term.
        /// </summary>
        private static IList<int> Plan826Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (12 <= term && age + term <= 57)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 10 and age plus term is at most 70.
        /// </summary>
        private static IList<int> Plan827Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (10 <= term && age + term <= 70)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns 1 when term is not negative and age plus term is at most 100. Term 0 is
        /// accepted.
        /// </summary>
        private static IList<int> Plan828Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (0 <= term && age + term <= 100)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Only terms 12, 16 and 21 give any values, each with its own age ceiling. Any other term
        /// gives an empty list.
        /// </summary>
        private static IList<int> Plan830Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            // For term 12 the two values are checked separately. Age 55 gives [8, 9]. Age 60 gives
            // [9]. Age 63 gives an empty list.
            if (term == 12)
            {
                if (age <= 57)
                    ppt.Add(8);
                if (age <= 62)
                    ppt.Add(9);
            }
            else if (term == 16)
            {
                // For terms 16 and 21, 8 and 9 come together or not at all, with age ceilings of
                // 59 and 54.
                if (age <= 59)
                {
                    ppt.Add(8);
                    ppt.Add(9);
                }
            }
            else if (term == 21)
            {
                if (age <= 54)
                {
                    ppt.Add(8);
                    ppt.Add(9);
                }
            }
            return ppt;
        }

        /// <summary>
        /// Returns 1 when term is at least 12 and age plus term is at most 62.
        /// </summary>
        private static IList<int> Plan831Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (12 <= term && age + term <= 62)
                ppt.Add(1);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 13 and age plus term is at most 25. Age 5 with term
        /// 20 reaches exactly 25 and gives [20]. Age 13 with term 13 reaches 26 and gives an empty
        /// list. Any age above 12 is therefore always rejected.
        /// </summary>
        private static IList<int> Plan832Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (13 <= term && age + term <= 25)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term - 3 when term is at least 13 and age plus term is at most 65. Age 40 with
        /// term 13 gives [10].
        /// </summary>
        private static IList<int> Plan833Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (13 <= term && age + term <= 65)
                ppt.Add(term - 3);
            return ppt;
        }

        /// <summary>
        /// Same age-plus-term limit of 25 as Plan832Ppt, but returns term - 5. Age 5 with term 18
        /// gives [13].
        /// </summary>
        private static IList<int> Plan834Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (13 <= term && age + term <= 25)
                ppt.Add(term - 5);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 20 and age plus term is at most 60. Any age above 40
        /// is rejected.
        /// </summary>
        private static IList<int> Plan835Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (20 <= term && age + term <= 60)
                ppt.Add(term);
            return ppt;
        }

        /// <summary>
        /// Returns term when term is at least 15 and age plus term is at most 80. Shared by 903 and
        /// 904. Age 60 with term 20 gives [20].
        /// </summary>
        private static IList<int> Plan904Ppt(int age, int term, int accumulationTerm)
        {
            List<int> ppt = new List<int>();
            if (15 <= term && age + term <= 80)
                ppt.Add(term);
            return ppt;
        }
    }
}
