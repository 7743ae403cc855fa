// Stand-in for the editing engine's Word layer (WordRake.Core.Word): the services that give the
// rake service of a Word document, and the binding sets that the Word manager applies.
using System;
using Microsoft.Office.Interop.Word;
using WordRake.Core.Addin;
using WordRake.Core.Documents;
using WordRake.Core.Injection;

namespace WordRake.Core.Word
{
    public interface IWordServiceProvider
    {
        IRakeService GetRakeServiceForContext(Document document);

        IDisposable CreateRakeLease(Window window);
    }

    public class WordDocumentContext
    {
        public WordDocumentContext(Document document)
        {
            Document = document;
        }

        public Document Document { get; private set; }
    }

    public class WordDocumentWrapper
    {
        internal WordDocumentWrapper(IRakeService rakeService)
        {
            RakeService = rakeService;
        }

        public IRakeService RakeService { get; private set; }
    }

    internal class WordServiceProvider : IWordServiceProvider
    {
        private readonly IVersionInfo _versionInfo;

        public WordServiceProvider(IVersionInfo versionInfo)
        {
            _versionInfo = versionInfo;
        }

        public IRakeService GetRakeServiceForContext(Document document)
        {
            return RakeService.For(document, _versionInfo);
        }

        public IDisposable CreateRakeLease(Window window)
        {
            return new RakeLease();
        }

        /// <summary>
        /// Holds the window for the rake; nothing is held in the stand-in.
        /// </summary>
        private class RakeLease : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    internal class WordDocumentBuilder : IBuilder<WordDocumentWrapper, WordDocumentContext>
    {
        private readonly IVersionInfo _versionInfo;

        public WordDocumentBuilder(IVersionInfo versionInfo)
        {
            _versionInfo = versionInfo;
        }

        public WordDocumentWrapper BuildFromContext(WordDocumentContext context)
        {
            return new WordDocumentWrapper(RakeService.For(context.Document, _versionInfo));
        }
    }

    public class CoreWordBindings : BindingSet
    {
        public override void Apply(DependencyKernel kernel)
        {
            kernel.Bind<IWordServiceProvider>().To<WordServiceProvider>();
            kernel.Bind<IBuilder<WordDocumentWrapper, WordDocumentContext>>().To<WordDocumentBuilder>();
        }
    }

    public class WordBindings : BindingSet { }
    public class Word2007Bindings : BindingSet { }
    public class Word2010Bindings : BindingSet { }
    public class Word2013Bindings : BindingSet { }
    public class Word2016Bindings : BindingSet { }
    public class WordWindowsBindings : BindingSet { }
}
