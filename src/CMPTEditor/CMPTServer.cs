using CMPTEditor.Source_Code;

namespace CMPTEditor
{
    /// <summary>
    /// Creates the documents and their views for the host. The host calls DoFileLoad() on a
    /// document whose file exists once its view is created.
    /// </summary>
    public class CMPTServer
    {
        /// <summary>
        /// An empty name gets the first unused ComponentTemplateN.CMPT in the documents folder.
        /// </summary>
        public CMPTServerDocument CreateServerDocument(string fileName)
        {
            return new CMPTServerDocument(string.IsNullOrEmpty(fileName) ? MainPresenter.GenerateNewDocumentPath() : fileName);
        }

        public MainForm CreateServerDocumentView(CMPTServerDocument document)
        {
            var view = new MainForm();
            var presenter = new MainPresenter { View = view, ServerDocument = document };
            presenter.Initialize();
            presenter.SubscribeToServerEvents();
            return view;
        }
    }
}
