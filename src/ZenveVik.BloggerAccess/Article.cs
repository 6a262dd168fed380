/*
 * Wraps one Atom entry as a blog post that is either new or already on the server. An article
 * created empty starts unposted, and one built from a fetched entry starts posted. PostOrUpdate
 * inserts an unposted entry at the blog's post URI and from then on updates it. Delete and the
 * property setters act on whichever entry is current.
 */
using System;
using System.Collections.Generic;
using Google.GData.Client;

namespace ZenveVik.BloggerAccess {
    public class Article {
        private readonly Blog _Blog;
        private AtomEntry _AtomEntry;
        private bool _IsPosted;

        internal Article(Blog blog) {
            _Blog = blog;
            _AtomEntry = new AtomEntry {
                Content = new AtomContent()
            };
            _IsPosted = false;
        }

        /// <summary>
        /// Used for entries read from a feed, which already exist on the server, so the article is
        /// marked posted from the start.
        /// </summary>
        internal Article(Blog blog, AtomEntry entry) {
            _Blog = blog;
            _AtomEntry = entry;
            _IsPosted = true;
        }

        public void PostOrUpdate() {
            if (_IsPosted) {
                _Update();
            } else {
                _Post();
            }
        }

        private void _Post() {
            //投稿
            _AtomEntry = _Blog.AccessRoot.Service.Insert(
                new Uri(_Blog.UriToSendOperation), _AtomEntry);
            _IsPosted = true;
        }

        private void _Update() {
            _AtomEntry.Update();
        }

        public void Delete() {
            _AtomEntry.Delete();
        }

        public AtomEntry AtomEntry {
            get {
                return _AtomEntry;
            }
        }

        public bool IsPosted {
            get { return _IsPosted; }
        }

        public string Title {
            get { return _AtomEntry.Title.Text; }
            set { _AtomEntry.Title.Text = value; }
        }

        public string Content {
            get { return _AtomEntry.Content.Content; }
            set { _AtomEntry.Content.Content = value; }
        }

        public string PageUrl {
            get { return _AtomEntry.AlternateUri.Content; }
            set { _AtomEntry.AlternateUri.Content = value; }
        }

        public DateTime PublicationDate {
            get { return _AtomEntry.Published; }
            set { _AtomEntry.Published = value; }
        }

        public IEnumerable<AtomCategory> Categories {
            get { return _AtomEntry.Categories; }
            // Replaces the whole category list: the existing categories are cleared before each
            // given one is added.
            set { _AtomEntry.Categories.Clear();
                  value.ForEach(x => _AtomEntry.Categories.Add(x)); }
        }

        public bool IsDraft {
            get { return _AtomEntry.IsDraft; }
            set { _AtomEntry.IsDraft = value; }
        }
    }
}
