/*
 * Wraps an untyped list for posting. The constructor starts it empty, never null.
 */
using System.Collections.Generic;

namespace POS_FORMS.Models
{
    public class PostModel
    {
        public List<object> Data { get; set; }
        public PostModel()
        {
            Data = new List<object>();
        }
    }
}
