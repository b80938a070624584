using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PrireBex.Physics.Collisions
{
    public class ContactList : List<Contact>
    {
        private int _index = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactList"/> class.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ContactList(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactList"/> class.
        /// </summary>
        /// <param name="contactList">The contact list.</param>
        public ContactList(ContactList contactList)
            : base(contactList)
        {
        }

        /// <summary>
        /// Iterating over a container with RemoveAt(i) and Count is bugged
        /// https://connect.microsoft.com/VisualStudio/feedback/details/574285/system-collections-generic-list-t-clear-gives-argumentoutofrangeexception
        /// </summary>
        /// <param name="contact">The contact.</param>
        /// <returns></returns>
        public int IndexOfSafe(Contact contact)
        {
            _index = -1;

            for (int i = 0; i < Count; i++)
            {
                if (this[i] == contact)
                {
                    _index = i;
                    break;
                }
            }

            return _index;
        }
    }
}
