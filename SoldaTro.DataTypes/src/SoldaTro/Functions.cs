/*
 * Resolves where a document tree starts and returns the documents to show as its roots.
 * GetDocumentFromPath reads Location in three ways. A number picks that single document; an empty
 * string gives the children of the document with the given id; any other text is walked as a
 * slash-separated path of document names. Path lookups return the children of the document
 * reached. A missing segment or an exception gives an empty array.
 */
using System;
using System.Collections.Generic;
using umbraco.cms.businesslogic.web;

namespace SoldaTro
{
    public static class Functions
    {
        public static Document[] GetDocumentFromPath(int Id, string Location)
        {
            try {
                Document Document;

                if (Location.Length > 0) {
                    if (umbraco.helper.IsNumeric(Location)) {
                        Document = new Document(Convert.ToInt32(Location));

                        // The loaded document must carry the requested id; then that document
                        // itself, not its children, is the single result. A mismatch ends in the
                        // empty array at the bottom.
                        if (Document != null && Document.Id == Convert.ToInt32(Location))
                            return new Document[] { Document };
                    } else {
                        Document = null;

                        List<string> Paths = new List<string>();
                        // For example, "/Home/News" splits into "", "Home", "News", and
                        // "../Archive" into "..", "Archive".
                        Paths.AddRange(Location.Split("/".ToCharArray()));

                        // A leading slash starts from the root documents; without it, the path is
                        // relative to the document Id.
                        if (Location.StartsWith("/")) {
                            Document[] Documents = Document.GetRootDocuments();

                            if (Paths.Count == 1)
                                return new Document[] { Documents[0] };

                            bool Found = false;

                            foreach (Document doc in Documents) {
                                // Names compare case-insensitively; for "/Home/News", the root
                                // named "Home" is picked.
                                if (string.Compare(doc.Text, Paths[1], true) == 0) {
                                    Found = true;
                                    Document = doc;
                                    break;
                                }
                            }

                            if (!Found)
                                return new Document[] { };

                            // Drops the empty entry before the first slash and the root name just
                            // matched, leaving "News".
                            if (Paths.Count > 0)
                                Paths.RemoveAt(0);

                            if (Paths.Count > 0)
                                Paths.RemoveAt(0);
                        } else {
                            Document = new Document(Id);
                        }

                        // A whitespace-only Location passes the earlier length check but stops
                        // here, ending in the empty array.
                        if (Document != null && Location.Trim().Length > 0) {
                            foreach (string Path in Paths) {
                                bool Found = false;

                                // ".." steps to the parent; a ParentId of 0 ends the walk with no
                                // results.
                                if (Path == "..") {
                                    if (Document.ParentId == 0)
                                        return new Document[] { };

                                    Found = true;
                                    Document = new Document(Document.ParentId);
                                } else {
                                    // Any other segment must name a direct child, compared
                                    // case-insensitively; the first match wins.
                                    foreach (Document doc in Document.Children) {
                                        if (string.Compare(doc.Text, Path, true) == 0) {
                                            Found = true;
                                            Document = doc;
                                            break;
                                        }
                                    }
                                }

                                if (!Found)
                                    return new Document[] { };
                            }

                            // The children of the last document reached become the roots, for
                            // example the items under News.
                            return Document.Children;
                        }
                    }
                } else {
                    // An empty Location gives the children of document Id, which ContentTreeview
                    // passes as the current page.
                    return new Document(Id).Children;
                }
            } catch (Exception ex) {
                // Errors are written to debug output and the empty array is returned.
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }

            return new Document[] { };
        }
    }
}
