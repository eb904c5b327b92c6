/*
 * A closed set of book kinds written as a type-safe enum: the class is sealed and its constructor
 * private, so QUOTATION and COMBINATION are its only instances, and ToString gives their short
 * codes.
 */
namespace TalsaRo.Core.Helpers.Enums
{
    public sealed class BookType
    {
        string _name;

        int _id;

        BookType(int id, string name)
        {
            _id = id;
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }

        public static readonly BookType QUOTATION = new BookType(1, "QUO");

        public static readonly BookType COMBINATION = new BookType(2, "COM");
    }
}
