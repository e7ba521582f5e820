window.Landing = (function () {
    const byPrefix = prefix => document.querySelectorAll(`[id^="${prefix}"]`);

    const resetScroll = (windows, contents) => () => {
        byPrefix(windows).forEach(el => el.scrollTop = 0);
        byPrefix(contents).forEach(el => el.scrollTop = 0);
    };

    const toggle = (group, page) => () => {
        const target = document.getElementById(group + page);
        if (!target) return;
        const open = !target.classList.contains('open');
        byPrefix(group).forEach(el => el.classList.remove('open'));
        target.classList.toggle('open', open);
    };

    const started = n => `window-get-started-${n}-`;
    const fantom = 'window-connect-metamask-to-fantom-';
    const crimeCash = n => `window-connect-metamask-to-crimecash-${n}-`;

    return {
        ResetScrollGetStarted_1: resetScroll(started(1), 'reset-scroll-get-started-1-'),
        ResetScrollGetStarted_2: resetScroll(started(2), 'reset-scroll-get-started-2-'),
        ResetScrollGetStarted_4: resetScroll(started(4), 'reset-scroll-get-started-4-'),
        ToggleWindowGetStarted_1_1: toggle(started(1), 1),
        ToggleWindowGetStarted_1_2: toggle(started(1), 2),
        ToggleWindowGetStarted_2_1: toggle(started(2), 1),
        ToggleWindowGetStarted_2_2: toggle(started(2), 2),
        ToggleWindowGetStarted_2_3: toggle(started(2), 3),
        ToggleWindowGetStarted_2_4: toggle(started(2), 4),
        ToggleWindowGetStarted_2_5: toggle(started(2), 5),
        ToggleWindowGetStarted_3_1: toggle(started(3), 1),
        ToggleWindowGetStarted_4_1: toggle(started(4), 1),
        ToggleWindowGetStarted_4_2: toggle(started(4), 2),
        ToggleConnectMetamaskToFantom_1: toggle(fantom, 1),
        ToggleConnectMetamaskToFantom_2: toggle(fantom, 2),
        ResetConnectMetamaskToCrimeCash_1: resetScroll(crimeCash(1), 'reset-scroll-connect-metamask-to-crimecash-1-'),
        ResetConnectMetamaskToCrimeCash_2: resetScroll(crimeCash(2), 'reset-scroll-connect-metamask-to-crimecash-2-'),
        ToggleConnectMetamaskToCrimeCash_1_1: toggle(crimeCash(1), 1),
        ToggleConnectMetamaskToCrimeCash_1_2: toggle(crimeCash(1), 2),
        ToggleConnectMetamaskToCrimeCash_2_1: toggle(crimeCash(2), 1),
        ToggleConnectMetamaskToCrimeCash_2_2: toggle(crimeCash(2), 2),
        ToggleConnectMetamaskToCrimeCash_2_3: toggle(crimeCash(3), 1)
    };
})();
