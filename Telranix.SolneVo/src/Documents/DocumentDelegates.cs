/*
 * Handler signatures for document and view events, each taking the sender and its own
 * event-arguments type.
 */
namespace Telranix.SolneVo.Documents;

public delegate void DocumentChangedEventHandler(object sender, DocumentChangedEventArgs e);

public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

public delegate void ViewEventHandler(object sender, ViewEventArgs e);
