/*
 * Exposes a language list, fetched once from the language service at construction, and turns user
 * actions into MediatR notifications. Choosing a language publishes that Language in a
 * LanguageSelectionViewBackRequested, while going back publishes a GoBackRequested that carries no
 * language.
 */
using AccessControl.Core.Services.Interfaces;
using AccessControl.Data.Model;
using AccessControl.ViewModels.Notifications;
using AccessControl.ViewModels.Notifications.DownloadItemSelection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AccessControl.ViewModels.MyDevice;

public partial class LanguageSelectorViewModel : ObservableObject
{
    private readonly ILanguageService _languageService;

    private readonly IMediator _mediator;

    private readonly IEnumerable<Language> _languages;

    public IEnumerable<Language> Languages => _languages;

    public LanguageSelectorViewModel(ILanguageService languageService, IMediator mediator)
    {
        _mediator = mediator ?? throw new System.ArgumentNullException(nameof(mediator));
        _languageService = languageService ?? throw new System.ArgumentNullException(nameof(languageService));
        // Read once and stored, so Languages always returns this same enumerable instance.
        _languages = _languageService.GetLanguages();
    }

    /// <summary>
    /// RelayCommand generates SelectLanguageCommand from this method, and the command completes
    /// only when the task returned by Publish completes.
    /// </summary>
    [RelayCommand]
    private async Task SelectLanguage(Language language)
    {
        await _mediator.Publish(new LanguageSelectionViewBackRequested(language));
    }

    [RelayCommand]
    private async Task GoBack()
    {
        await _mediator.Publish(new GoBackRequested(false));
    }
}
