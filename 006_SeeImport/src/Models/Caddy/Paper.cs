/*
 * A paper whose displayed text is the value of its PageLabelID property, or null when that
 * property is absent.
 */
namespace SeeImport.Models.Caddy
{
    public class Paper : Subject
    {
        public override string Text
        {
            get
            {
                return Label;
            }
        }

        public string Label
        {
            get
            {
                return GetStringPropertyValue("PageLabelID");
            }
        }
    }
}
