// The browser side of the validators, on the example site started as the README starts it.
import { test, before, after } from 'node:test';
import assert from 'node:assert/strict';
import { spawn } from 'node:child_process';
import { chromium } from 'playwright-core';

const port = process.env.TEST_PORT || '8089';
const site = `http://127.0.0.1:${port}/`;
const start = new URL('../example/start', import.meta.url).pathname;
let server, browser;

before(async () => {
    server = spawn(start, { env: { ...process.env, PORT: port, FASTCGI_PORT: String(Number(port) + 1000) }, stdio: 'inherit', detached: true });
    for (let tries = 0; ; tries++) {
        try {
            if ((await fetch(site)).ok) break;
        } catch { }
        assert.ok(tries < 120, 'the example site did not start');
        await new Promise(resolve => setTimeout(resolve, 1000));
    }
    // Playwright gives the browser a new empty user data dir of its own.
    browser = await chromium.launch({
        executablePath: '/usr/bin/chromium',
        args: ['--headless', '--no-sandbox', '--disable-gpu', '--disable-quic', '--no-first-run',
            '--disable-background-networking', '--disable-component-update', '--disable-sync'],
    });
});

after(async () => {
    await browser?.close();
    if (server) process.kill(-server.pid, 'SIGTERM');
});

const fill = async (page, values) => {
    for (const [id, value] of Object.entries(values)) await page.fill(`#${id}`, value);
};

test('bubbles and tint on a bad submit, a post on a good one', async () => {
    const page = await browser.newPage();
    await page.goto(site);
    const bubbles = {
        NameRequired: ['Name', 'A name is required.'],
        AgeRange: ['Age', 'The age must be from 18 to 99.'],
        ConfirmationCompare: ['Confirmation', 'The confirmation differs from the password.'],
        DigitsOnly: ['Digits', 'Digits only.'],
        EvenCustom: ['Even', 'An even number, please.'],
    };

    await page.evaluate(() => window.notPosted = true);
    await fill(page, { Name: ' ', Age: '12', Password: 'secret', Confirmation: 'other', Digits: '12a', Even: '3' });
    await page.click('#Submit');
    for (const [validator, [field, message]] of Object.entries(bubbles)) {
        const bubble = page.locator(`#bubble_${validator}`);
        await bubble.waitFor({ state: 'visible' });
        assert.equal(await bubble.innerText(), message);
        assert.equal(await page.$eval(`#${field}`, el => el.style.backgroundColor), 'rgb(255, 204, 204)');
        assert.equal(await page.$eval(`#${validator}`, el => el.style.visibility), 'hidden');
    }
    assert.equal(await page.evaluate(() => window.notPosted), true);
    await page.waitForFunction(() => [...document.querySelectorAll('#bubble_NameRequired img')].every(img => img.naturalWidth > 0));
    for (const src of await page.$$eval('#bubble_NameRequired img', imgs => imgs.map(img => img.src))) {
        assert.equal((await fetch(src)).headers.get('content-type'), 'image/gif');
    }

    await page.click('#bubble_AgeRange img[alt=close]');
    await page.locator('#bubble_AgeRange').waitFor({ state: 'hidden' });

    await fill(page, { Name: 'Ann', Age: '30', Confirmation: 'secret', Digits: '12', Even: '4' });
    await Promise.all([page.waitForNavigation(), page.click('#Submit')]);
    assert.equal(await page.textContent('#Verdict'), 'valid');
});
